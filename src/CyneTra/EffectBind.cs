/*
 * Drives one effect prefab's playback from inspector settings: a delay, then a timed play of every
 * child particle system and animation, optionally attached to a bone of a target. Play arms the
 * delay and either places the effect once at the target or resolves the bone. Refesh must then be
 * called every frame to start playback when the delay ends, follow the bone and mark completion.
 * isEnd tells the owner when the play time has elapsed, and Stop halts everything early.
 */
using UnityEngine;

namespace CyneTra
{
    public class EffectBind : MonoBehaviour
    {
        public BindType bindType;//绑定方式
        public Transform bone; //绑定骨骼
        public string boneName = string.Empty;//绑定骨骼名
        public bool applyTerrain;//贴地
        public float heightOffset;//高度偏移
        public Vector3 positionOffset = Vector3.zero;//绑定骨骼的位置偏移
        public Vector3 rotateOffset = Vector3.zero;//绑定骨骼的旋转偏移
        public float trackSpeed; //跟踪速度
        public float delay;//延时
        public float duration;//播放时间

        private FiniteTime m_delay = new FiniteTime(); //延时
        private FiniteTime m_duration = new FiniteTime();//显示时间
        private ParticleSystem[] m_particleSystems;//所有粒子信息
        private Animation[] m_animations; //动画组建
        private bool m_isComplete;//判断是否完成

        /// <summary>
        /// True only between the duration running out and the next Stop or Refesh, since both stop
        /// the timer and clear isRunning. A duration of 0 ends at the first check after it starts,
        /// and a negative one never ends.
        /// </summary>
        public bool isEnd
        {
            get { return m_duration.isRunning && m_duration.isEnd; }
        }

        private void Awake()
        {
            m_particleSystems = GetComponentsInChildren<ParticleSystem>();
            m_animations = GetComponentsInChildren<Animation>();
        }

        //播放
        public void Play(Transform target)
        {
            m_isComplete = false;

            // A delay of 0 counts as already over, so playback starts on the next Refesh; a
            // negative delay never ends, so playback never starts.
            m_delay.Start(delay, 0, false);

            if (target != null)
            {
                if (bindType == BindType.alone)
                {
                    // Alone effects are placed once from the target pose plus the offsets and are
                    // not moved afterwards.
                    transform.position = target.position + positionOffset;
                    transform.eulerAngles = target.eulerAngles + rotateOffset;
                }
                else
                {
                    // Other bind types look up the bone by name, case-insensitively and
                    // depth-first, starting with the target itself; the result is null if nothing
                    // matches.
                    bone = GetChildByName(target, boneName);
                }
            }
        }

        //设置颜色
        public void SetColor(Color color)
        {
            foreach (var particleSystem in m_particleSystems)
            {

                var renderer = particleSystem.GetComponent<Renderer>();
                if (renderer != null)
                {
                    renderer.material.color = color;
                }

                var main = particleSystem.main;
                main.startColor = color;
            }

            var trails = GetComponentsInChildren<TrailRenderer>();
            foreach (var trail in trails)
            {
                trail.startColor = color;
                trail.endColor = color;

            }
        }

        //停止
        public void Stop()
        {
            if (m_particleSystems != null)
            {
                foreach (var particleSystem in m_particleSystems)
                {
                    particleSystem.Stop();
                }
            }

            if (m_animations != null)
            {
                foreach (var anim in m_animations)
                {
                    anim.Stop();
                }
            }

            m_duration.Stop();
            m_isComplete = true;
        }

        //刷新
        public void Refesh()
        {
            // Prevents a restart: after completion the delay is still over and the duration is not
            // running, which would otherwise match the start condition below.
            if (m_isComplete) return;

            if (isEnd)
            {
                m_duration.Stop();
                m_isComplete = true;
                return;
            }


            //播放特效状态
            if (m_delay.isEnd && !m_duration.isRunning)
            {
                m_duration.Start(duration, 0, false);

                foreach (var particleSystem in m_particleSystems)
                {
                    particleSystem.Play();
                }

                foreach (var anim in m_animations)
                {
                    anim.Play();
                }
            }

            //跟踪状态
            if (m_duration.isRunning && !m_duration.isEnd)
            {
                if (bindType != BindType.alone)
                {
                    if (bindType == BindType.follow)
                    {
                        if (bone != null)
                        {
                            transform.position = bone.position + positionOffset;
                            transform.eulerAngles = bone.eulerAngles + rotateOffset;
                        }
                    }
                    else
                    {
                        Debug.Log("<color=#ff0000>跟踪尚未支持,马上支持...</color>");
                    }
                }
            }
        }

        //获取子节点
        private Transform GetChildByName(Transform root, string name)
        {
            if (root == null) return null;
            if (root.name.ToLower() == name.ToLower()) return root;
            foreach (Transform child in root)
            {
                var temp = GetChildByName(child, name);
                if (temp != null) return temp;
            }
            return null;
        }
    }
}
