// Stand-in for Unity's UnityEngine.WWWForm: form fields, sent URL-encoded
// (application/x-www-form-urlencoded) as the body of a POST.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial class WWWForm
    {
        private readonly List<(string name, string value)> fields = new List<(string, string)>();

        public void AddField(string fieldName, string value)
        {
            fields.Add((fieldName, value ?? ""));
        }

        /// <summary>The fields as name=value pairs joined by '&amp;', each part escaped.</summary>
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value))));
    }
}
