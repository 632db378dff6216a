// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): what an animator reports about a state it plays.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly int fullPathHash;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
            this.normalizedTime = normalizedTime;
        }

        // Animator.StringToHash of the state's name; 0 when there is no state (no controller, or no next state).
        public int shortNameHash { get; }

        // The state's time in cycles: 0 when it starts, 1 when its length is over; it keeps growing after that.
        public float normalizedTime { get; }

        // Matches the state's name or its full path ("Base Layer.<name>").
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return shortNameHash != 0 && (hash == shortNameHash || hash == fullPathHash);
        }
    }
}
