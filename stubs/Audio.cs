// A plain stand-in for Unity (UnityEngine.AudioClip and AudioSource), written for this project from
// the scripts' calls. Nothing is heard: a source keeps its clip's play time, and each sound started
// is written to standard output.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        private float volume_ = 1f;
        private bool playing;
        public AudioClip clip;
        public float pitch = 1f;
        public float time;
        public bool playOnAwake = true;
        public bool loop;

        public float volume
        {
            get { return volume_; }
            set { volume_ = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            time = 0f;
            playing = clip != null;
            Announce(clip);
        }

        public void Stop()
        {
            playing = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            Announce(clip);
        }

        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Announce(clip);
        }

        private void Announce(AudioClip sound)
        {
            if (sound != null)
                Console.WriteLine("Sound: " + gameObject.name + " plays " + sound.name);
        }

        internal void Advance(float deltaTime)
        {
            if (!playing)
                return;
            if (clip == null)
            {
                Stop();
                return;
            }
            time += deltaTime * pitch;
            if (time < clip.length)
                return;
            if (loop && clip.length > 0f)
                time %= clip.length;
            else
                Stop();
        }
    }
}
