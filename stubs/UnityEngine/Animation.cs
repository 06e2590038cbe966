// Stand-in for Unity's animation components (UnityEngine): Animator keeps its parameters and a
// current state name; the legacy Animation plays clips by name on the game clock, so isPlaying
// ends once a clip's length has passed. Nothing is sampled. Written from the game's calls, not
// from Unity's source.
namespace UnityEngine
{
    // A fired trigger stays true (GetBool): no state machine consumes it.
    // The current state is whatever Play(stateName) last set (the host does it).
    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string stateName = "";

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;

        public void Play(string stateName) => this.stateName = stateName ?? "";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateName);

        internal override void AfterClone()
        {
            floats = new Dictionary<string, float>(floats);
            ints = new Dictionary<string, int>(ints);
            bools = new Dictionary<string, bool>(bools);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;
        internal AnimatorStateInfo(string stateName) { this.stateName = stateName ?? ""; }

        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // A state's time runs on the game clock (Time.time) at its speed while it plays; it stops by
    // itself at the clip's end (at once for a missing clip or length 0) and rewinds to 0.
    public class AnimationState
    {
        float baseTime, startedAt, rate = 1f;
        bool running;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public float length => clip == null ? 0f : clip.length;

        public float time
        {
            get { Settle(); return running ? Elapsed() : baseTime; }
            set { Settle(); baseTime = value; startedAt = Time.time; }
        }

        public float speed
        {
            get => rate;
            set { Settle(); baseTime = running ? Elapsed() : baseTime; startedAt = Time.time; rate = value; }
        }

        internal bool isPlaying { get { Settle(); return running; } }

        internal void Start()
        {
            Settle();
            if (running) return;
            running = true;
            startedAt = Time.time;
        }

        internal void Stop()
        {
            running = false;
            baseTime = 0f;
        }

        internal AnimationState Copy() => (AnimationState)MemberwiseClone();

        float Elapsed() => baseTime + (Time.time - startedAt) * rate;

        void Settle()
        {
            if (!running) return;
            float t = Elapsed();
            if (clip == null || (rate > 0f && t >= length) || (rate < 0f && t <= 0f)) Stop();
        }
    }

    // Play() plays the default clip, Play(name) the clip added under that name; other states stop.
    // A state already playing goes on without rewinding.
    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationClip defaultClip;

        public AnimationClip clip
        {
            get => defaultClip;
            set
            {
                defaultClip = value;
                if (value != null && !states.ContainsKey(value.name)) AddClip(value, value.name);
            }
        }

        public bool isPlaying => states.Values.Any(s => s.isPlaying);
        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

        public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState(clip, newName);
        public AnimationClip GetClip(string name) => this[name]?.clip;

        public bool Play()
        {
            if (defaultClip == null) return false;
            AnimationState state = this[defaultClip.name];
            if (state == null || state.clip != defaultClip) state = states.Values.FirstOrDefault(s => s.clip == defaultClip);
            return PlayState(state);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return PlayState(state);
        }

        public void Stop()
        {
            foreach (AnimationState s in states.Values) s.Stop();
        }

        bool PlayState(AnimationState state)
        {
            if (state == null) return false;
            foreach (AnimationState s in states.Values)
                if (s != state) s.Stop();
            state.Start();
            return true;
        }

        internal override void AfterClone() => states = states.ToDictionary(p => p.Key, p => p.Value.Copy());
    }
}
