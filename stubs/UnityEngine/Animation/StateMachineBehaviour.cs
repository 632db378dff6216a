// Stand-in for UnityEngine.StateMachineBehaviour (Unity engine): a script attached to a controller's states (or to
// its layer, for all of them), told when the animator enters, plays and leaves a state. Each animator gets its own
// copies of its controller's behaviours.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
