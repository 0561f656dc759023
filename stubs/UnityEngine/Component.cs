// Stand-in for the Unity engine: components, MonoBehaviour with coroutines and Invoke, and the
// yield instructions.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        // The GameObject's name (null for a component made with new).
        public override string name => owner?.name;

        public string tag
        {
            set => owner.tag = value;
        }

        public T GetComponent<T>() => owner is null ? default(T) : owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    // Engine calls the lifecycle methods (Awake, OnEnable, Start, Update, OnDisable, OnDestroy,
    // OnApplicationPause) found by name. One made with new has no GameObject and gets no calls.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enabledNow;
        internal bool started;

        // Runs the routine to its first yield at once; null, with an error logged, if the object
        // is inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (owner is null || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        // Calls the named method once that much game time has passed, unless destroyed first.
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke(this, methodName, Engine.now + time));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal long frame;
        internal double resumeAt;
        internal bool stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }
}
