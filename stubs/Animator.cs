// A plain stand-in for Unity (UnityEngine.Animator and AnimatorStateInfo), written for this project
// from the scripts' calls. There are no animation clips: the parameters are kept as set, and the
// host sets the current and next state's tags with SetState.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string tag;

        public bool IsTag(string tag)
        {
            return !string.IsNullOrEmpty(this.tag) && this.tag == tag;
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, int> ints = new Dictionary<string, int>();
        private string currentTag;
        private string nextTag;
        public float speed = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { tag = currentTag };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { tag = nextTag };
        }

        public bool IsInTransition(int layerIndex)
        {
            return !string.IsNullOrEmpty(nextTag);
        }

        // The host's part: the current state's tag and the one it is blending into (null or ""
        // for none).
        public void SetState(string tag, string nextTag)
        {
            currentTag = tag;
            this.nextTag = nextTag;
        }

        // Every parameter by name, for the host to print.
        public IDictionary<string, object> parameters
        {
            get
            {
                SortedDictionary<string, object> all = new SortedDictionary<string, object>(StringComparer.Ordinal);
                foreach (KeyValuePair<string, bool> p in bools)
                    all[p.Key] = p.Value;
                foreach (KeyValuePair<string, float> p in floats)
                    all[p.Key] = p.Value;
                foreach (KeyValuePair<string, int> p in ints)
                    all[p.Key] = p.Value;
                return all;
            }
        }

        internal override void OnCloned(Component original, Func<object, object> remap)
        {
            Animator source = (Animator)original;
            bools = new Dictionary<string, bool>(source.bools);
            floats = new Dictionary<string, float>(source.floats);
            ints = new Dictionary<string, int>(source.ints);
        }
    }
}
