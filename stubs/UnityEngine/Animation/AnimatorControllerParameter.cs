// Stand-in for UnityEngine.AnimatorControllerParameter and AnimatorControllerParameterType (Unity engine):
// a parameter of an animator controller, with its type and default value.
namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float,
        Int,
        Bool,
        Trigger
    }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
        internal int NameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; internal set; }
        public float defaultFloat { get; internal set; }
        public int defaultInt { get; internal set; }
        public bool defaultBool { get; internal set; }

        internal AnimatorControllerParameter Copy() { return (AnimatorControllerParameter)MemberwiseClone(); }

        // The value a fresh animator starts with, as the animator keeps every parameter: bools and triggers as 0/1.
        internal float DefaultValue
        {
            get
            {
                switch (type)
                {
                    case AnimatorControllerParameterType.Float: return defaultFloat;
                    case AnimatorControllerParameterType.Int: return defaultInt;
                    case AnimatorControllerParameterType.Bool: return defaultBool ? 1f : 0f;
                    default: return 0f;
                }
            }
        }
    }
}
