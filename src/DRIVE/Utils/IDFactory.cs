using System;

namespace DRIVE.Utils
{
    public static class IDFactory
    {
        /// <summary>
        /// A new unique id for a definition asset: a GUID without dashes.
        /// </summary>
        public static string CreateDefinitionId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
