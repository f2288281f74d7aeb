// Stand-in for UnityEngine.MonoBehaviour: scripts, with coroutines run by the engine's frame loop.
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, value != null ? 1 : 0);
            var routine = (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null);
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.coroutines.Where(c => c.owner == this && c.root == routine).ToArray()) c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineHost.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToArray()) c.Stop();
        }
    }
}
