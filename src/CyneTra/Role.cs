/*
 * A game character built on Agent, with an asynchronous asset load, an attribute store and a state
 * machine. Creation loads the body asset, then OnLoadComplete applies buffered attributes and
 * loads the fashion. OnFashion queues weapon, wing and ride parts, each finishing in OnPart, and
 * m_partCount/m_partTotal count finished against started loads. When the counts match, OnComplete
 * registers the standard states and runs the caller's callback. States live in m_states keyed by
 * type. SwitchState enforces the death rule and keeps the previous state for BackState. Focus/Free
 * attach the role to joysticks and to the static self.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UT_Data;
using BradeMex;
using UT_Utility;

namespace CyneTra
{
    public class Role : Agent
    {
        /// <summary>
        /// Focus points this at the focusing role and Free sets it back to null.
        /// </summary>
        public static Role self
        {
            get;
            private set;
        }

        private uint m_id;
        public uint id
        {
            get { return m_id; }
        }

        private int m_profession;
        public int profession
        {
            get { return m_profession; }
        }

        public TState state
        {
            get;
            private set;
        }
        /// <summary>
        /// SwitchState keeps the current state's arguments in m_cArgs. On the next switch it moves
        /// the outgoing state's type and arguments into m_last and m_lArgs, which BackState
        /// replays.
        /// </summary>
        private Type m_last;
        private object[] m_cArgs;
        private object[] m_lArgs;

        protected Property m_property;
        public Property property
        {
            get { return m_property; }
        }
        public float this[int key]
        {
            get { return m_property[key]; }
            set { m_property[key] = value; }
        }

        private int m_magic;
        private int m_fashion;
        private int m_weapon;
        private int m_ride;
        private int m_wing;
        /// <summary>
        /// m_partTotal counts loads actually started by LoadAsync and m_partCount counts load
        /// callbacks received. Completion fires when they are equal. OnComplete sets the total to
        /// -1, so later part callbacks cannot match it again until ClearCount.
        /// </summary>
        private int m_partCount;
        private int m_partTotal;
        /// <summary>
        /// 0 means uncontrolled, 1 player-focused and 2 robot-driven. The isSelf and isRobot
        /// setters each overwrite it, so whichever setter ran last decides its value.
        /// </summary>
        private int m_type;
        public bool controlled
        {
            get { return m_type != 0; }
        }

        private bool m_isSelf;
        public bool isSelf
        {
            get { return m_isSelf; }
            protected set
            {
                m_isSelf = value;
                m_type = m_isSelf ? 1 : 0;
            }
        }

        private bool m_isRobot;
        public bool isRobot
        {
            get { return m_isRobot; }
            protected set
            {
                m_isRobot = value;
                m_type = m_isRobot ? 2 : 0;
            }
        }

        protected Dictionary<Type, TState> m_states = new Dictionary<Type, TState>();

        protected List<Joystick> m_joysticks = new List<Joystick>();
        public List<Joystick> joysticks
        {
            get { return m_joysticks; }
        }

        /// <summary>
        /// Started by SetFireTime. isFire stays true until its remaining time runs out, and
        /// fireTime exposes that remaining time.
        /// </summary>
        private FiniteTime m_fireTime = new FiniteTime();
        public bool isFire
        {
            get { return m_fireTime.isEnd == false; }
        }

        public float fireTime
        {
            get { return m_fireTime.restTime; }
        }

        private FiniteTime m_fixedTime = new FiniteTime();
        public bool isFixed
        {
            get { return m_fixedTime.isEnd == false; }
        }
        public float fixedTime
        {
            get { return m_fixedTime.restTime; }
        }

        protected Skill m_skill;
        /// <summary>
        /// Taken from the skill config in FireSkill, but reported only while the current state is
        /// the skill state.
        /// </summary>
        private bool m_isSustainedFire;
        public bool isSustainedFire
        {
            get
            {
                if (IsState<UT_State.TSkillState>())
                {
                    return m_isSustainedFire;
                }
                return false;
            }
        }

        public bool isMoveFire
        {
            // True only during the skill state while firing is sustained or the fire timer runs,
            // and while the fixed timer has ended.
            get { return IsState<UT_State.TSkillState>() && (isSustainedFire || isFire) && !isFixed; }
        }

        private DSkill m_dSkill;
        public int skill
        {
            get
            {
                if (IsState<UT_State.TSkillState>())
                {
                    return m_dSkill == null ? 0 : m_dSkill.id;
                }
                return 0;
            }
        }

        private bool m_moveTouched;
        public bool moveTouched
        {
            get { return m_moveTouched; }
        }

        private Vector2 m_moveForward;
        public Vector2 moveForward
        {
            get { return m_moveForward; }
        }

        private bool m_fireTouched;
        public bool fireTouched
        {
            get { return m_fireTouched; }
        }

        private Vector2 m_fireForward;
        public Vector2 fireForward
        {
            get { return m_fireForward; }
        }

        /// <summary>
        /// Synchronous creation. It returns null when the body asset id has no config entry, and
        /// otherwise names the agent "&lt;type name&gt;_&lt;id&gt;" and gives it a fresh Property.
        /// </summary>
        public static Role Create(uint id, int profession, int body)
        {
            var body_asset = UT_Config.Data.Find<DAsset>(body);
            if (body_asset != null)
            {
                string assetPath = body_asset.path;
                string agent_name = string.Format("{0}_{1}", Token<Role>.Name, id);
                Role role = Agent.Create<Role>(ManifestType.role, assetPath, agent_name, roles.gameObject, true, body_asset.cacheCapcity, body_asset.delayTime);
                role.m_id = id;
                role.m_profession = profession;
                role.m_property = new Property();
                return role;
            }
            return null;
        }

        /// <summary>
        /// Returns the role at once, before its assets finish loading. The callback runs later from
        /// OnComplete once every part has loaded. It returns null without calling back when the
        /// body id has no config.
        /// </summary>
        public static T CreateAsync<T>(uint id, int profession, int body, int fashion, int weapon, int wing, Action<T, object[]> onComplete, params object[] args) where T : Role, new()
        {
            var body_asset = UT_Config.Data.Find<DAsset>(body);
            if (body_asset != null)
            {
                string assetPath = body_asset.path;

                // An agent already registered under "<T name>_<id>" is reused. The callback then
                // runs immediately with that existing role and no load starts.
                T role = Find<T>(id);
                if (role == null)
                {
                    string agent_name = string.Format("{0}_{1}", Token<T>.Name, id);
                    role = new T();
                    role.m_property = new Property();
                    role.m_id = id;
                    role.m_profession = profession;
                    role.m_fashion = fashion;
                    role.m_weapon = weapon;
                    role.m_wing = wing;
                    // Both counters start at zero, so the part counting starts fresh for this
                    // load.
                    role.ClearCount();
                    role.LoadAgentAsync<T>(ManifestType.role, assetPath, agent_name, roles.gameObject, true, body_asset.cacheCapcity, body_asset.delayTime, onComplete, args);
                }
                else if (onComplete != null)
                {
                    onComplete(role, args);
                }
                return role;
            }
            return null;
        }

        public static Role CreateAsync(uint id, int profession, int body, int fashion, int weapon, int wing, Action<Role, object[]> onComplete, params object[] args)
        {
            return CreateAsync<Role>(id, profession, body, fashion, weapon, wing, onComplete, args);
        }

        public static Role CreateAsync(uint id, int profession, int body, Action<Role, object[]> onComplete, params object[] args)
        {
            return CreateAsync<Role>(id, profession, body, 0, 0, 0, onComplete, args);
        }

        public static T CreateAsync<T>(uint id, int profession, int body, Action<T, object[]> onComplete, params object[] args) where T : Role, new()
        {
            return CreateAsync<T>(id, profession, body, 0, 0, 0, onComplete, args);
        }

        /// <summary>
        /// Matches by name built from T, so it finds only roles created as that exact type name.
        /// </summary>
        public static T Find<T>(uint id) where T : Role
        {
            string agent_name = string.Format("{0}_{1}", typeof(T).Name, id);
            return Agent.FindAgent(agent_name) as T;
        }

        public static Role Find(string name)
        {
            return Agent.FindAgent(name) as Role;
        }

        public static Role Find(uint id)
        {
            // Matches by id through a predicate rather than by name, so a role of any Role subtype
            // with this id is found.
            return Agent.FindAgent<Role>(role => { return role.id == id; });
        }

        public static void Destroy(uint id)
        {
            Role role = Find(id);
            if (role != null)
            {
                role.Destroy();
            }
        }

        /// <summary>
        /// Returns true only if a set was buffered for this id. Each buffered key overwrites or
        /// adds the same key here, and keys not in the buffer keep their values.
        /// </summary>
        private bool Refresh()
        {
            var property = Property.Pop(id);
            if (property != null)
            {
                int count = property.Keys.Count;
                int[] keys = new int[count];
                property.Keys.CopyTo(keys, 0);
                for (int i = 0; i < count; i++)
                {
                    int key = keys[i];
                    this.property[key] = property[key];
                }
                return true;
            }
            return false;
        }

        public void SwitchFashion(int fashion)
        {
            ClearCount();
            m_fashion = fashion;
            // The only extra argument is the part number 1, so OnPart blends the asset. With fewer
            // than two arguments it never reaches OnComplete, and no callback runs.
            LoadAsync(m_fashion, OnPart<Role>, 1);
        }

        public void SwitchWeapon(int weapon)
        {
            ClearCount();
            // Only records the id. The weapon is loaded on the next fashion load (RefreshAvatar),
            // whose OnFashion loads weapon, wing and ride.
            m_weapon = weapon;
        }

        public void SwitchWing(int wing)
        {
            ClearCount();
            m_wing = wing;
        }

        public void SwitchRide(int ride)
        {
            ClearCount();
            m_ride = ride;
        }

        public void RefreshAvatar()
        {
            ClearCount();
            // The array is passed as the params array itself, so OnFashion sees args[0] and
            // args[1] as null. Parts still load, and OnComplete runs with a null callback, so it
            // only re-registers states, which it skips because they already exist.
            LoadAsync(m_fashion, OnFashion<Role>, new object[2]);
        }

        protected void LoadAsync(int assetID, Action<GameObject, object[]> cbComplete, params object[] args)
        {
            // The total is raised only when the asset config exists. A missing id (for example an
            // unset wing of 0) starts no load and is not waited for.
            DAsset asset = UT_Config.Data.Find<DAsset>(assetID);
            if (asset != null)
            {
                ++m_partTotal;
                string assetPath = asset.path;
                LoadAssetAsync<GameObject>(ManifestType.role, assetPath, cbComplete, args);
            }
        }

        protected void ClearCount()
        {
            m_partCount = m_partTotal = 0;
        }

        public void Focus(Joystick joystick)
        {
            // Sets isSelf before self, so controlled is true by the time OnFocus attaches the
            // joystick and focuses the skill.
            isSelf = true;
            self = this;
            OnFocus(joystick);
        }

        public void Free()
        {
            isSelf = false;
            self = null;
            OnFree();
        }

        public void AIFocus()
        {
            isRobot = true;
        }

        public void AIFree()
        {
            isRobot = false;
        }

        protected override void OnReplaceFaker()
        {
            base.OnReplaceFaker();
            // Only the player-focused role holds joysticks, so controllers are detached only in
            // that case.
            if (isSelf)
            {
                foreach (var joystick in m_joysticks)
                {
                    joystick.DetachController();
                }
            }
        }

        protected override void OnUpdate(float deltaTime)
        {
            if (state != null)
            {
                state.OnUpdate(deltaTime);
            }
        }

        /// <summary>
        /// The skill is created here, after the body has loaded. Call and args go to the fashion
        /// load as two arguments, which OnFashion reads back as args[0] and args[1].
        /// </summary>
        protected override void OnLoadComplete<T>(Action<T, object[]> call, params object[] args)
        {
            m_skill = Skill.Create(id);

            if (m_property != null)
            {
                Refresh();
                LoadAsync(m_fashion, OnFashion<T>, call, args);
            }

            // Example: if the fashion asset exists, the total is 1 and the count is 0, so
            // completion waits for OnFashion. If it has no config, both are 0 and completion
            // happens here.
            if (m_partCount == m_partTotal)
            {
                OnComplete(call, args);
            }
        }

        /// <summary>
        /// Example: fashion started (total 1), callback arrives (count 1), and weapon and wing
        /// exist but ride does not (total 3). Completion then waits for the two OnPart callbacks
        /// that bring the count to 3.
        /// </summary>
        protected virtual void OnFashion<T>(GameObject goAsset, params object[] args) where T : Agent
        {
            ++m_partCount;
            Action<T, object[]> call = args[0] as Action<T, object[]>;
            object[] param = args[1] as object[];

            if (goAsset != null)
            {
                Blend(goAsset);
                // Each part call ends with call and param. OnPart reads them from the last two
                // slots because the number of arguments before them differs (weapon has no bone
                // name).
                LoadAsync(m_weapon, OnPart<T>, 1, call, param);
                LoadAsync(m_wing, OnPart<T>, 2, "wing", call, param);
                LoadAsync(m_ride, OnPart<T>, 3, "ride", call, param);
            }

            // If no part assets exist the total stays 1, which already equals the count, so
            // completion happens here.
            if (m_partCount == m_partTotal)
            {
                OnComplete(call, param);
            }
        }

        protected virtual void OnPart<T>(GameObject goAsset, params object[] args) where T : Agent
        {
            ++m_partCount;
            if (goAsset != null)
            {
                // 1 blends the asset into the body and 3 combines it at the named bone. Any other
                // number, 2 for the wing here, mounts it on the named bone.
                int part = (int)args[0];
                if (part == 1)
                {
                    Blend(goAsset);
                }
                else
                {
                    string boneName = args[1] as string;
                    if (part == 3)
                    {
                        Combine(goAsset, boneName);
                    }
                    else
                    {
                        Mount(goAsset, boneName);
                    }
                }
            }

            if (m_partCount == m_partTotal)
            {
                int argc = args.Length;
                // Calls that pass only the part number, such as SwitchFashion, have no callback
                // slots, so they never trigger completion.
                if (argc >= 2)
                {
                    Action<T, object[]> call = args[argc - 2] as Action<T, object[]>;
                    object[] param = args[argc - 1] as object[];
                    OnComplete(call, param);
                }
            }
        }

        /// <summary>
        /// RegisterState skips types that are already registered, so running this again after a
        /// reload adds nothing.
        /// </summary>
        protected virtual void OnComplete<T>(Action<T, object[]> call, params object[] args) where T : Agent
        {
            RegisterState<UT_State.TBornState>();
            RegisterState<UT_State.TIdleState>();
            RegisterState<UT_State.TDeathState>();
            RegisterState<UT_State.TMoveState>();
            RegisterState<UT_State.TSkillState>();
            RegisterState<UT_State.THurtState>();

            if (call != null)
            {
                call(this as T, args);
                // The total is set to -1 and the layer set only when a callback ran. With a null
                // callback, as from RefreshAvatar, the total stays at its matched value.
                m_partTotal = -1;
                SetLayer("role");
            }
        }

        protected override void OnCreate()
        {
            base.OnCreate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected virtual void OnFocus(Joystick joystick)
        {
            if (m_joysticks.Contains(joystick) == false)
            {
                m_joysticks.Add(joystick);
            }
            if (m_skill != null)
            {
                m_skill.Focus();
            }
        }

        protected virtual void OnFree()
        {
            m_joysticks.Clear();
            if (m_skill != null)
            {
                m_skill.Free();
            }
        }

        #region 技能和状态
        /// <summary>
        /// Each type is created once with TState.Create(-1) and bound to this role through
        /// OnRegister. Later calls for the same type do nothing.
        /// </summary>
        protected void RegisterState<T>() where T : TState, new()
        {
            Type type = typeof(T);
            if (m_states.ContainsKey(type) == false)
            {
                T state = TState.Create<T>(-1);
                state.OnRegister(this);
                m_states.Add(type, state);
            }
        }

        /// <summary>
        /// Replays the previous state with its arguments. The state being left then becomes the new
        /// previous one, so two BackState calls go back and forth, for example Idle → Skill → Idle
        /// → Skill.
        /// </summary>
        public bool BackState()
        {
            if (m_last != null)
            {
                return SwitchState(m_last, m_lArgs);
            }
            return false;
        }

        public bool SwitchState<T>(params object[] args) where T : TState, new()
        {
            Type type = typeof(T);
            return SwitchState(type, args);
        }

        public bool SwitchState(string typeName, params object[] args)
        {
            Type type = Helper.GetType(typeName, "UT_State");
            return SwitchState(type, args);
        }

        /// <summary>
        /// 切换到某种状态
        /// </summary>
        private bool SwitchState(Type type, params object[] args)
        {
            // Unregistered types return false without touching the current state.
            TState state;
            if (m_states.TryGetValue(type, out state))
            {
                // While dead, only the born state may be entered, so every other switch fails
                // until the role is reborn.
                if (IsState<UT_State.TDeathState>() && (state is UT_State.TBornState) == false)
                {
                    return false;
                }

                // The target state can refuse through OnSwitch. Then nothing changes and false is
                // returned.
                if (state != null && state.OnSwitch(args))
                {
                    if (this.state != null)
                    {
                        this.state.OnExit(state);
                        m_last = this.state.GetType();
                        m_lArgs = m_cArgs;
                    }

                    // The outgoing state is kept so its Complete runs only after the new state has
                    // entered and become current.
                    var cache = this.state;

                    state.OnEnter(args);
                    this.state = state;
                    m_cArgs = args;

                    if (cache != null)
                    {
                        cache.Complete();
                    }
                    return true;
                }
            }
            return false;
        }

        public T FindState<T>() where T : TState
        {
            TState state;
            if (m_states.TryGetValue(typeof(T), out state))
            {
                // Converts the stored state through As<T> rather than a plain cast.
                return state.As<T>();
            }
            return null;
        }

        public TState FindState(string typeName)
        {
            Type type = Helper.GetType(typeName, "UT_State");
            return FindState(type);
        }

        /// <summary>
        /// 获得某个状态
        /// </summary>
        private TState FindState(Type type)
        {
            TState state;
            if (m_states.TryGetValue(type, out state))
            {
                return state;
            }
            return null;
        }

        /// <summary>
        /// 是否是指定状态
        /// </summary>
        public bool IsState<T>() where T : TState
        {
            return state is T;
        }

        /// <summary>
        /// 获得当前状态
        /// </summary>
        public T GetRunState<T>() where T : TState
        {
            return state as T;
        }

        /// <summary>
        /// 当前状态类型
        /// </summary>
        public string GetStateType()
        {
            if (state == null)
            {
                return "NULL";
            }
            return state.GetType().Name;
        }

        public override void Stop()
        {
            base.Stop();
            // Dead roles stay dead, and a sustained skill keeps running. In every other case
            // stopping returns the role to idle.
            if (IsState<UT_State.TDeathState>() == false)
            {
                if (isSustainedFire == false)
                {
                    SwitchState<UT_State.TIdleState>();
                }
            }
        }
        #endregion

        #region 计时器
        public void SetFireTime(float time)
        {
            m_fireTime.Start(time);
        }

        public void SetFixedTime(float time)
        {
            m_fixedTime.Start(time);
        }

        public void ResetSkill()
        {
            if (m_skill != null)
            {
                m_skill.Reset();
            }
        }
        #endregion

        #region 虚拟按钮
        public void MoveTouched(Vector2 forward, bool isTouched = true)
        {
            // Only stores the input. Code that reads moveForward and moveTouched acts on it.
            m_moveForward = forward;
            m_moveTouched = isTouched;
        }

        public void FireTouched(Vector2 forward, bool isTouched = true)
        {
            m_fireForward = forward;
            m_fireTouched = isTouched;
        }
        #endregion

        /// <summary>
        /// Id 0 is accepted and clears sustained firing. A non-zero id without a config logs a
        /// warning and returns false without switching.
        /// </summary>
        [uLua.NoToLua]
        public virtual bool FireSkill(int id, params object[] args)
        {
            m_dSkill = UT_Config.Data.Find<DSkill>(id);
            if (id != 0 && m_dSkill == null)
            {
                Debugger.LogWarning("当前技能【{0}】不存在,请策划配置技能", id);
                return false;
            }

            if (m_dSkill == null)
            {
                m_isSustainedFire = false;
            }
            else
            {
                m_isSustainedFire = m_dSkill.sustained == 1;
            }

            // The id and the args array are passed as two arguments, so the skill state receives
            // them as args[0] and args[1].
            return SwitchState<UT_State.TSkillState>(id, args);
        }

        /// <summary>
        /// 向朝向步进指定长度的距离(不支持遇障碍的自动寻路，但会判断阻挡.将面前障碍当成前视物体(根据角色模型大小定)，判断前视物体的左右两侧是否可以通过)
        /// 成功向某个方向步进了
        /// </summary>
        /// <param name="forward"></param>
        /// <param name="step"></param>
        /// <returns>-1：左或右、1：朝forward朝向、0：移动失败</returns>
        public int MoveStep(Vector2 forward, float step)
        {
            // fix records that the direct target was blocked and a single-axis step was tried
            // instead. It selects the -1 return.
            bool fix = false;
            bool isBlock = false;

            // Without a current map nothing is checked for blocking and the role moves straight to
            // the target.
            var map = Map.current;
            Vector2 to = position + forward * step;
            if (map != null)
            {
                isBlock = map.IsBlock(to.x, to.y);
                if (isBlock)
                {
                    // Components that are zero or negative both count as -1. Example: from (0,0),
                    // forward (0.6,0.8) with step 2 targets (1.2,1.6). If that is blocked it tries
                    // (2,0), then (0,2).
                    Vector2 unit = new Vector2(forward.x > 0 ? 1 : -1, (forward.y > 0 ? 1 : -1));
                    fix = true;
                    forward = new Vector2(unit.x, 0);
                    to = position + forward * step;
                    isBlock = map.IsBlock(to.x, to.y);
                    if (isBlock)
                    {
                        forward = new Vector2(0, unit.y);
                        to = position + forward * step;
                        isBlock = map.IsBlock(to.x, to.y);
                    }
                }
            }

            if (isBlock)
            {
                return 0;
            }

            // The fallback step uses the full step length along one axis, so it is not scaled down
            // from the diagonal.
            MoveTo(to);
            return fix ? -1 : 1;
        }
    }
}
