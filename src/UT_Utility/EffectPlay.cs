/*
 * Plays animator states by name and drives an optional EffectBind tied to each name. GetAnimation
 * collects the clips of the child Animator's controller and reserves an empty node slot per clip
 * name. The indexer attaches a transform to a name and caches the EffectBind found under it. Play
 * switches the animator state and makes that bind the current one, which Update refreshes every
 * frame until it reports it has ended.
 */
using System.Collections.Generic;
using UnityEngine;
using CyneTra;

namespace UT_Utility
{
    public class EffectPlay : MonoBehaviour
    {
        public Animator animator;

        public Dictionary<string, AnimationClip> animationClips = new Dictionary<string, AnimationClip>();
        private Dictionary<string, Transform> m_effectNodes = new Dictionary<string, Transform>();
        private Dictionary<string, EffectBind> m_effectBinds = new Dictionary<string, EffectBind>();

        private EffectBind m_effectBind;

        /// <summary>
        /// Reading a name that was never collected or set throws, because the dictionary indexer is
        /// used directly.
        /// </summary>
        public Transform this[string name]
        {
            get { return m_effectNodes[name]; }
            set
            {
                if (value == null)
                {
                    // A null node, or one with no EffectBind under it, removes the cached bind, so
                    // Play no longer starts an old effect for this name.
                    m_effectBinds.Remove(name);
                }
                else
                {
                    EffectBind effectBind = value.GetComponentInChildren<EffectBind>();
                    if (effectBind == null)
                    {
                        m_effectBinds.Remove(name);
                    }
                    else
                    {
                        m_effectBinds[name] = effectBind;
                    }
                }
                m_effectNodes[name] = value;
            }
        }

        public void Awake()
        {
            GetAnimation();
        }

        private void Update()
        {
            if (m_effectBind != null && !m_effectBind.isEnd)
            {
                m_effectBind.Refesh();
            }
        }

        public void GetAnimation()
        {
            animationClips.Clear();
            // Effect binds are not cleared here, so binds set earlier survive a rebuild.
            m_effectNodes.Clear();
            animator = this.gameObject.GetComponentInChildren<Animator>(true);
            if (animator != null && animator.runtimeAnimatorController != null)
            {
                var clips = animator.runtimeAnimatorController.animationClips;
                for (int i = 0, len = clips.Length; i < len; i++)
                {
                    AnimationClip clip = clips[i];
                    string key = clip.name;
                    // If the same clip name appears more than once, only the first clip is kept.
                    if (!animationClips.ContainsKey(key))
                    {
                        animationClips.Add(key, clip);
                        m_effectNodes.Add(key, null);
                    }
                }
            }
        }

        public void Play(string name)
        {
            if (animator != null)
            {
                animator.CrossFade(name, 0f, 0);
                // TryGetValue sets m_effectBind to null when the name has no bind, which also
                // stops Update from refreshing the previous effect.
                if (m_effectBinds.TryGetValue(name, out m_effectBind))
                {
                    m_effectBind.Play(transform);
                }
            }
        }

        public void Stop(string name)
        {
            if (animator != null)
            {
            }
        }
    }
}
