// Stand-in for Rewired's InputAction: one action of the Input Manager (id, names), as the game's
// RewiredConstants/RewiredData.cs lists them.
namespace Rewired
{
    public partial class InputAction
    {
        internal InputAction(int id, string name, string categoryName, InputActionType type,
            string positiveDescriptiveName = "", string negativeDescriptiveName = "")
        {
            this.id = id;
            this.name = name;
            this.categoryName = categoryName;
            this.type = type;
            // Here descriptiveName always equals name, while Rewired takes it from the action's
            // own descriptive name setting.
            descriptiveName = name;
            this.positiveDescriptiveName = positiveDescriptiveName;
            this.negativeDescriptiveName = negativeDescriptiveName;
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public string positiveDescriptiveName { get; }
        public string negativeDescriptiveName { get; }

        internal string categoryName { get; }
        internal InputActionType type { get; }
    }
}
