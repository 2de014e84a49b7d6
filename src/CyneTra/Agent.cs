/*
 * Wraps a Unity GameObject that is loaded from an asset bundle or taken from Cache, and drives its
 * animation, actions, events, audio and child hierarchy. The static Create and CreateAsync
 * factories first look for an existing agent with the same alias in Manager<Agent> and return it.
 * Otherwise they load the asset and pass it to the instance Create, which builds the real object,
 * swaps out any placeholder capsule, runs OnCreate and may register the agent with the manager.
 * Each Update advances the action pipeline, fires the event chain of the current clip, runs
 * OnUpdate and then the tick callbacks. Destroy detaches the agent and gives the real object back
 * to Cache when caching is allowed; otherwise it destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uLua;
using UT_Action;
using UT_Data;
using UT_Utility;
using Object = UnityEngine.Object;
using Image = UnityEngine.UI.Image;

namespace CyneTra
{
	/// <summary>
	/// 游戏主角色类
	/// </summary>
	public class Agent
	{
		/// <summary>
		/// Container agents set up by Init; all four stay null until Init has run.
		/// </summary>
		public static Agent windows = null;
		public static Agent scenes  = null;
		public static Agent roles   = null;
		public static Agent effects = null;

		//ACTION类型
		public const int blend     = 1;   //混合（皮肤）
		public const int mount     = 2;   //挂载（武器）
		public const int combine   = 3;   //组合（翅膀）

		/// <summary>
		/// Exists only while an async load is pending. isFaker is true exactly while this is set,
		/// and Create destroys it once the real object arrives.
		/// </summary>
		protected GameObject		m_fakerObject						= null;				//模拟物体（用于占位获取当前资源位置）
		protected GameObject		m_realObject						= null;                //真实物体
		protected Animator			m_animator							= null;                //动画
		/// <summary>
		/// Filled in OnCreate only when an animator with a controller is found; OnPlay walks it to
		/// switch bool parameters.
		/// </summary>
		private AnimatorControllerParameter[] m_animatorParaeters = null;
		protected AnimationClip     m_playClip							= null;                //播放片段
		/// <summary>
		/// Keyed by clip name from the runtime controller; OnCreate skips duplicate names, so the
		/// first clip with a name wins.
		/// </summary>
		protected Dictionary<string, AnimationClip> m_animationClips	= new Dictionary<string, AnimationClip>();
		/// <summary>
		/// For each audio config id, the delay actions currently playing it. EndAudio removes
		/// finished actions, and StopAudio cancels them all and drops the id.
		/// </summary>
		private Dictionary<int, List<TAction>> m_audios					= new Dictionary<int, List<TAction>>();
		/// <summary>
		/// Keyed by motion name, so a chain fires only while the current clip has that same name;
		/// AddEvent creates chains on demand.
		/// </summary>
		private Dictionary<string, TEventChain<Agent, float>> m_chains	= new Dictionary<string, TEventChain<Agent, float>>();
		/// <summary>
		/// One callback per id; AddTick keeps the first callback registered for an id.
		/// </summary>
		private Dictionary<int, Action<Agent, float>> m_ticks			= new Dictionary<int, Action<Agent, float>>();
		/// <summary>
		/// Shared by every agent and separate from Manager&lt;Agent&gt;. It maps wrapped
		/// GameObjects to their agent, and UpdateGameObject ticks each entry.
		/// </summary>
		private static Dictionary<GameObject, Agent> m_attachBuffer		= new Dictionary<GameObject, Agent>();
		/// <summary>
		/// Restarted by OnPlay with the clip's scaled duration; passTime, restTime, progress and
		/// isEnd read from it.
		/// </summary>
		protected FiniteTime m_playTime										= new FiniteTime();
		private TPipeLine m_pipeLine							= new TPipeLine();
		protected Agent     m_Parent							= null;
		protected List<Agent> m_Children						= new List<Agent>();
		protected string	m_aliasName							= string.Empty;
		private string		m_typename							= string.Empty;
        private string      m_layer                             = string.Empty;
		private bool		m_isCreated							= false;				//是否创建
		/// <summary>
		/// m_cacheCapcity and m_delayTime are overwritten by LoadAgent and LoadAgentAsync.
		/// m_bundleName is set only when caching is allowed, and Destroy passes all three to
		/// Cache.Retain.
		/// </summary>
		protected bool		m_supportCache						= true;                 //允许资源缓存
		private int			m_cacheCapcity						= 5;                    //缓存容量
		private float		m_delayTime							= 10;                   //缓存时间(秒)
		protected string	m_bundleName						= string.Empty;			//AB包名
		//面板地址
		public string layer { get { return m_layer; } }
		/// <summary>
		/// Prefers the real object and falls back to the placeholder; both are null before creation
		/// and after Destroy, which is why most members check for null first.
		/// </summary>
		public GameObject gameObject { get { return (m_realObject == null) ? m_fakerObject : m_realObject; } }
		public bool isFaker { get { return (m_fakerObject != null); } }
		public Transform transform { get { return (gameObject != null) ? gameObject.transform : null; } }
		public AnimationClip playClip { get { return m_playClip; } }
		/// <summary>
		/// Reads m_playClip directly, so a clip must first have been started through OnPlay;
		/// m_playClip starts out null.
		/// </summary>
		public bool playLoop { get { return m_playClip.isLooping; } }
		public float passTime { get { return m_playTime.passTime; } }
		public float restTime { get { return m_playTime.restTime; } }
		public float progress { get { return m_playTime.progress; } }
		public bool isEnd { get { return m_playTime.isEnd; } }
		public virtual float speed
		{
			get
			{
				return (m_animator != null) ? m_animator.speed : 1;
			}

			set
			{
				if (m_animator != null && m_animator.speed != value) m_animator.speed = value;
			}
		}
		public bool isCreated { get { return m_isCreated; } }
		public string name { get { return m_aliasName; } }
		public string typename { get { return m_typename; } }
		
		/// <summary>
		/// Projects the world position onto the ground plane: world (3, 5, 7) gives (3, 7). Returns
		/// zero when there is no object.
		/// </summary>
		public Vector2 position
		{
			get
			{
				if (gameObject != null)
				{
					Vector3 pos = gameObject.transform.position;
					return new Vector2(pos.x, pos.z);
				}
				return Vector2.zero;
			}
		}
		
		/// <summary>
		/// Normalized ground-plane facing: a forward of (0.6, 0.8, 0) becomes (0.6, 0) and then (1,
		/// 0). Without an object it returns (1, 1), which is not unit length.
		/// </summary>
		public Vector2 forward
		{
			get
			{
				if (gameObject != null)
				{
					Vector3 fw = gameObject.transform.forward;
					return new Vector2(fw.x, fw.z).normalized;
				}
				return Vector2.one;
			}
		}
		
		/// <summary>
		/// Ground height sampled under the object's x and z, not the object's own y.
		/// </summary>
		public float height
		{
			get
			{
				if (gameObject != null)
				{
					Vector3 pos = gameObject.transform.position;
					return Helper.GetHeight("ground", pos.x, pos.z);
				}
				return 0;
			}
		}
		
		public Vector3 scale
		{
			get
			{ 
				if (gameObject != null)
				{
					return gameObject.transform.localScale;
				}
				return Vector3.one;
			}
		}

        public Vector3 rotate
		{
			get
			{ 
				if (gameObject != null)
				{
					return gameObject.transform.localRotation.eulerAngles;
				}
				return Vector3.zero;
			}
		}

		/// <summary>
		/// Set by PostAction and SendAction when the pipeline accepts an action. Cleared by
		/// ClearAction when the pipeline reports a clear, and by Stop; RunAction never sets it.
		/// </summary>
		public bool actionLocked { get; private set; }

		/// <summary>
		/// Takes the first Renderer found in the hierarchy. Reading Renderer.material gives that
		/// renderer its own material instance.
		/// </summary>
		public Material material
		{
			get
			{
				Renderer renderer = gameObject.GetComponentInChildren<Renderer>();
				if (renderer != null && renderer.material != null)
				{
					return renderer.material;
				}
				Debugger.LogWarning("{0}不存在材质,请注意!", name);
				return null;
			}
		}

		
		#region New/Delete
		/// <summary>
		/// Manifests are registered first because every following Create loads through AssetLoader.
		/// The three container nodes are empty and unmanaged, while the camera and light are loaded
		/// as managed agents under the scene node. MoveTo(-100, 0) places the window root at x
		/// -100, z 0 and sets y from the ground height. DontDestroyOnLoad keeps the whole root
		/// alive across scene loads.
		/// </summary>
		public static void Init(GameObject root)
		{
			//初始化清单
			AssetLoader.AddManifest(ManifestType.resource);  //资源
			AssetLoader.AddManifest(ManifestType.role);      //角色
			AssetLoader.AddManifest(ManifestType.scene);     //场景
			AssetLoader.AddManifest(ManifestType.effect);    //特效
			AssetLoader.AddManifest(ManifestType.window);    //窗口

			//创建场景、角色、特效节点
			scenes = CreateEmpty("场景", root, false);
			roles = CreateEmpty("角色", root, false);
			effects = CreateEmpty("特效", root, false);
			windows = Create<Agent>(ManifestType.window, "prefab/common/uiwindow", "窗体", root, false, 1, -1).MoveTo(-100, 0);

			//加载资源
			Create<Agent>(ManifestType.scene, "prefab/common/maincamera", "相机", scenes.gameObject, true, 1, -1);
			Create<Agent>(ManifestType.scene, "prefab/common/light", "灯光", scenes.gameObject, true, 1, -1).RotateTo(50, -30, 0);

			//保护根节点不宜销毁
			Object.DontDestroyOnLoad(root);
		}

		/// <summary>
		/// 同步创建（线上使用）
		/// </summary>
		public static T Create<T>(ManifestType manifestType, string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime) where T : Agent, new()
		{
			// Forwards to the Type-based Create, where the alias lookup and loading happen.
			Type type = typeof(T);
			return Create(type, manifestType, bundleName, aliasName, goParent, isManage, cacheCapcity, delayTime) as T;
		}

		/// <summary>
		/// 同步创建（编辑器中使用）
		/// </summary>
		public static T Create<T>(ManifestType manifestType, int id, string aliasName, GameObject goParent, bool isManage) where T : Agent, new()
		{
			// Cache capacity and delay come from the DAsset record. An id missing from the config
			// returns null.
			DAsset asset = UT_Config.Data.Find<DAsset>(id);
			if (asset == null) return null;
			return Create<T>(manifestType, asset.path, aliasName, goParent, isManage, asset.cacheCapcity, asset.delayTime);
		}

		/// <summary>
		/// TS在lua中创建同步加载对象
		/// </summary>
		public static Agent Create(string typename, ManifestType manifestType, string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime)
		{
			// The type name is resolved within the CyneTra namespace, so script callers can choose
			// a subclass by name.
			Type type = Helper.GetType(typename, "CyneTra");
			return Create(type, manifestType, bundleName, aliasName, goParent, isManage, cacheCapcity, delayTime);
		}

		/// <summary>
		/// 通过类型创建角色
		/// </summary>
		protected static Agent Create(Type type, ManifestType manifestType, string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime)
		{
			// An existing agent with this alias is returned unchanged, whatever its type or
			// bundle, and the remaining arguments are ignored. A new one is built with Activator,
			// which needs a parameterless constructor, and null is returned if LoadAgent fails.
			Agent agent = FindAgent(aliasName);
			if (agent == null)
			{
				agent = Activator.CreateInstance(type) as Agent;
				if (!agent.LoadAgent(manifestType, bundleName, aliasName, goParent, isManage, cacheCapcity, delayTime))
				{
					return null;
				}
			}
			return agent;
		}

		/// <summary>
		/// TS新建方法
		/// </summary>
		public static Agent CreateAgent(string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime)
		{
			// Always uses the general resource manifest.
			return Create<Agent>(ManifestType.resource, bundleName, aliasName, goParent, isManage, cacheCapcity, delayTime);
		}

		/// <summary>
		/// 异步创建（线上使用）
		/// 注意：此方法有一个BUG，假如你的对象使用缓存机制，还不等异步正常处理完，就先回调完成事件cbComplete，当然如果你的问题不需要关注，可忽略
		/// </summary>
		public static T CreateAsync<T>(ManifestType manifestType, string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime, Action<T, object[]> call, params object[] args) where T : Agent, new()
		{
			// When the alias already exists, the callback runs at once, before this method
			// returns. Otherwise the returned agent shows a placeholder capsule until the async
			// load completes. If the alias belongs to an agent of another type, the cast yields
			// null and a new agent is built.
			T agent = FindAgent(aliasName) as T;
			if (agent == null)
			{
				agent = new T();
				agent.LoadAgentAsync(manifestType, bundleName, aliasName, goParent, isManage, cacheCapcity, delayTime, call, args);
			}
			else if (call != null)call(agent, args);
			return agent;
		}

		/// <summary>
		/// 异步创建（编辑器中使用）
		/// </summary>
		public static T CreateAsync<T>(ManifestType manifestType, int id, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime, Action<T, object[]> call, params object[] args) where T : Agent, new()
		{
			// Only the path comes from the DAsset record; cache capacity and delay are taken from
			// the arguments.
			DAsset asset = UT_Config.Data.Find<DAsset>(id);
			if (asset == null) return null;
			return CreateAsync(manifestType, asset.path, aliasName, goParent, isManage, cacheCapcity, delayTime, call, args);
		}

		/// <summary>
		/// TS异步新建方法
		/// </summary>
		public static Agent CreateAgentAsync(string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime, Action<Agent, object[]> call, params object[] args)
		{
			return CreateAsync<Agent>(ManifestType.resource, bundleName, aliasName, goParent, isManage, cacheCapcity, delayTime, call, args);
		}

		/// <summary>
		/// 创建节点
		/// </summary>
		public static Agent CreateEmpty(string aliasName, GameObject goParent, bool isManage)
		{
			// Builds a bare GameObject with no bundle, so m_bundleName stays empty. m_realObject
			// is assigned before OnCreate so that gameObject resolves inside it.
			Agent agent = FindAgent(aliasName);
			if (agent == null)
			{
				agent = new Agent();
				GameObject go = Helper.CreateGameObject(goParent, aliasName);
				agent.m_realObject = go;
				agent.m_aliasName = aliasName;
				agent.OnCreate();
				agent.m_isCreated = true;
				if (isManage)
				{
					agent.Attach();
				}
			}
			return agent;
		}

		/// <summary>
		/// 挂接附加逻辑动作
		/// </summary>
		public static Agent AttachGameObject(GameObject goTarget)
		{
			Agent agent;
			// Reuses the agent already wrapping this GameObject. The agent is kept in the attach
			// buffer and never registered with Manager<Agent>. OnCreate runs before the alias is
			// assigned, so name is still empty during it.
			if (!m_attachBuffer.TryGetValue(goTarget, out agent))
			{
				agent = new Agent();
				agent.m_realObject = goTarget;
				agent.OnCreate();
				agent.m_aliasName = goTarget.gameObject.name;
				agent.m_isCreated = true;
				m_attachBuffer.Add(goTarget, agent);
			}
			return agent;
		}

		/// <summary>
		/// 摘除附加逻辑动作
		/// </summary>
		public static void DetachGameObject(GameObject goTarget)
		{
			// Removes only the buffer entry; the GameObject and the agent are left as they are.
			if (m_attachBuffer.ContainsKey(goTarget))
			{
				m_attachBuffer.Remove(goTarget);
			}
		}

		/// <summary>
		/// 更新附加逻辑动作
		/// </summary>
		internal static void UpdateGameObject(float deltaTime)
		{
			//这里只考虑了核心逻辑物体，对于核心逻辑物体的附加物体（称之为：周边物体）可以不管理，由其核心物体管理
			foreach (Agent agent in m_attachBuffer.Values)
			{
				// Agent.Update does nothing for inactive objects, so hidden attached objects are
				// skipped.
				agent.Update(deltaTime);
			}
		}

		/// <summary>
		/// Moves every child of from under to, and destroys any child of to that already had the
		/// same name. For example, from holding A and B, and to holding A and C, ends with the new
		/// A, B and C under to. The child array is taken before reparenting begins, and the old
		/// nodes are destroyed only after the loop.
		/// </summary>
		private void Replace(Transform from, Transform to)
		{
			List<GameObject> goRemoves = new List<GameObject>();
			GameObject[] childs = Helper.GetChildren(from.gameObject);
			if (childs != null)
			{
				for (int i = 0, count = childs.Length; i < count; ++i)
				{
					Transform child = childs[i].transform;
					Transform old = to.Find(child.name);
					if (old != null)
					{
						goRemoves.Add(old.gameObject);
					}
					child.SetParent(to);
				}
			}

			for (int i = 0, count = goRemoves.Count; i < count; ++i)
			{
				GameObject remove = goRemoves[i];
				Object.DestroyImmediate(remove);
			}
		}

		/// <summary>
		/// Clones the asset and walks its top-level nodes. Children of its "body" node are merged
		/// into this object's body: names with no match are reparented under the body, "Bip001" is
		/// merged through Replace, and any other match replaces the existing node. Top-level nodes
		/// other than body move to this object's root.
		/// </summary>
		protected void Blend(GameObject asset)
		{
			//融合机制 -- 弃用
			//1. 只复制附加资源的子节点到自己身上
			//2. 先寻找节点名称和已配骨骼的一样，如相同就不附加，不同就附加在链接骨骼路径的节点上
			//3. 附加逻辑：新旧资源的骨骼会指向旧资源的骨骼数组，如需要绑定新资源的骨骼则必须对新资源骨骼特殊处理
			GameObject go = Helper.CloneGameObject(asset, name);
			Transform tfBlend = go.transform;

			foreach (Transform tfBody in tfBlend)
			{
				if (tfBody.name == "body")
				{
					List<GameObject> goRemoves = new List<GameObject>();
					GameObject goBody = GetGameObject(tfBody.name);
					GameObject[] childs = Helper.GetChildren(tfBody.gameObject);
					if (childs != null)
					{
						for (int i = 0, count = childs.Length; i < count; ++i)
						{
							Transform tfChild = childs[i].transform;
							GameObject goTarget = GetGameObject(tfChild.name);
							if (goTarget == null)
							{
								if (tfChild == null || goBody == null)
								{
									Debugger.LogError("<color=#ff00ff>美术资源[{0}]不对!</color>", asset.name);
								}
								else
								{
									tfChild.SetParent(goBody.transform);
								}
							}
							else
							{
								if (tfChild.name == "Bip001")
								{
									Replace(tfChild, goTarget.transform);
								}
								else
								{
									tfChild.SetParent(goTarget.transform.parent);
									goRemoves.Add(goTarget);
								}
							}
						}
						// The replaced nodes are destroyed only after every new child has moved,
						// so the GetGameObject lookups in the loop still find them.
						for (int i = 0, count = goRemoves.Count; i < count; ++i)
						{
							GameObject remove = goRemoves[i];
							Object.DestroyImmediate(remove);
						}
					}
				}
				else
				{
					Helper.MakeParent(gameObject, tfBody.gameObject);
				}
			}

			// Only the emptied clone shell is destroyed; the parts taken from it now live under
			// this object.
			Object.DestroyImmediate(go);
			if (m_animator == null)
			{
				Debugger.LogError("<color=#ff00ff>美术资源[{0}]不存在动画组件</color>", name);
				return;
			}
			// The animator must rebind because the bone transforms it was bound to have just been
			// replaced.
			m_animator.Rebind();
		}

		/// <summary>
		/// 附加物体在自己身上
		/// </summary>
		protected void Mount(GameObject asset, string name)
		{
			// Moves the clone's children under the node found at path name in this hierarchy, then
			// discards the empty clone shell.
			GameObject go = Helper.CloneGameObject(asset, name);
			GameObject goTarget = GetGameObject(name);
			GameObject[] childs = Helper.GetChildren(go);
			if (childs != null)
			{
				for (int i = 0, count = childs.Length; i < count; ++i)
				{
					Helper.MakeParent(goTarget, childs[i]);
				}
			}
			Object.DestroyImmediate(go);
		}

		/// <summary>
		/// 附加物体并魔板组合在自己身上
		/// </summary>
		protected void Combine(GameObject asset, string name)
		{
			// Wrapping the clone through AttachGameObject gives it an Agent with OnCreate already
			// run. Detaching it afterwards stops UpdateGameObject from ticking it, while it stays
			// in m_Children.
			GameObject go = Helper.CloneGameObject(asset, name);
			Agent agent = AttachGameObject(go);
			AddChild(agent, true);
			DetachGameObject(go);
		}

		/// <summary>
		/// Called by Complete only after the async Create succeeds; subclasses can run setup around
		/// the callback.
		/// </summary>
		protected virtual void OnLoadComplete<T> (Action<T, object[]> call, params object[] args) where T : Agent
		{
			if (call != null) call(this as T, args);
		}

		/// <summary>
		/// Runs once gameObject resolves to the real object. The search includes inactive children.
		/// Without a runtime controller, the parameters stay null and no clips are recorded, so
		/// Play returns 0.
		/// </summary>
		protected virtual void OnCreate()
		{
			m_typename = GetType().Name;
			m_animator = gameObject.GetComponentInChildren<Animator>(true);
			if (m_animator != null && m_animator.runtimeAnimatorController != null)
			{
				m_animatorParaeters = m_animator.parameters;
				//获取动作名字及时长
				AnimationClip[] acs = m_animator.runtimeAnimatorController.animationClips;
				for (int i = 0, count = acs.Length; i < count; ++i)
				{
					AnimationClip ac = acs[i];
					string name = ac.name;
					if (!m_animationClips.ContainsKey(name))
					{
						m_animationClips.Add(name, ac);
					}
				}
			}
		}

		protected virtual void OnReplaceFaker() { }

		/// <summary>
		/// Both hooks forward to Lua through InvokeLua, with the type name and alias.
		/// </summary>
		protected virtual void OnShow() { InvokeLua("OnShow"); }

		protected virtual void OnHide() { InvokeLua("OnHide"); }

		protected virtual void OnUpdate(float deltaTime) { }

		/// <summary>
		/// Called from Destroy and when Create fails to register.
		/// </summary>
		protected virtual void OnDestroy() { m_animator = null; m_animationClips.Clear(); }
		#endregion

		#region Event/Action/Tick
		/// <summary>
		/// 增加动画触发器
		/// </summary>
		/// <param name="key">动画ID</param>
		/// <param name="id">事件ID</param>
		/// <param name="isOnce">是否只触发一次</param>
		/// <param name="condition">动画Condition条件</param>
		/// <param name="call">触发方法</param>
		public Agent AddEvent(int key, int id, bool isOnce, Predicate<float> condition, TEvent<Agent>.CallBack call, params object[] args)
		{
			// The motion id is resolved to a DMotion name, and the chain is stored under that
			// name. An unknown id is ignored without error. Returns this for chaining.
			DMotion data = UT_Config.Data.Find<DMotion>(key);
			if (data != null)
			{
				TEventChain<Agent, float> chain;
				if (!m_chains.TryGetValue(data.name, out chain))
				{
					chain = new TEventChain<Agent, float>();
					m_chains.Add(data.name, chain);
				}
				chain.AddEvent(id, isOnce, condition, call, args);
			}
			return this;
		}

		/// <summary>
		/// 移除动画触发器
		/// </summary>
		/// <param name="key">动画ID</param>
		/// <param name="id">事件ID</param>
		public Agent RemoveEvent(int key, int id)
		{
			// Does nothing if the motion id or its chain is unknown.
			DMotion data = UT_Config.Data.Find<DMotion>(key);
			TEventChain<Agent, float> chain;
			if (data != null && m_chains.TryGetValue(data.name, out chain))
			{
				chain.RemoveEvent(id);
			}
			return this;
		}

		/// <summary>
		/// 重置动画触发器
		/// </summary>
		public Agent ResetEvent()
		{
			// Resets only the chain of the current clip. OnPlay calls it on every restart so
			// once-only events can fire again.
			TEventChain<Agent, float> chain;
			if (playClip != null && m_chains.TryGetValue(playClip.name, out chain))
			{
				chain.Reset();
			}
			return this;
		}

		/// <summary>
		/// 清除动画触发器
		/// </summary>
		/// <param name="key">动画ID</param>
		public Agent ClearEvent(int key)
		{
			DMotion data = UT_Config.Data.Find<DMotion>(key);
			TEventChain<Agent, float> chain;
			if (data != null && m_chains.TryGetValue(data.name, out chain))
			{
				chain.ClearEvent();
			}
			return this;
		}

		/// <summary>
		/// Passes normalized playback progress to the chain. A condition such as p =&gt; p &gt;=
		/// 0.5 fires once the current clip is halfway done.
		/// </summary>
		private void FireEvent()
		{
			TEventChain<Agent, float> chain;
			if (m_playClip != null && m_chains.TryGetValue(m_playClip.name, out chain))
			{
				chain.Fire(this, progress);
			}
		}

		/// <summary>
		/// 增加帧刷新触发器
		/// </summary>
		/// <param name="id">刷新ID</param>
		/// <param name="tick">刷新方法(参数:1.角色 2.逝去时间)</param>
		public Agent AddTick(int id, Action<Agent, float> tick)
		{
			// A duplicate id is ignored; call RemoveTick first to replace a callback.
			if (!m_ticks.ContainsKey(id))
			{
				m_ticks.Add(id, tick);
			}
			return this;
		}

		/// <summary>
		/// 移除帧刷新触发器
		/// </summary>
		/// <param name="id">刷新ID</param>
		public Agent RemoveTick(int id)
		{
			if (m_ticks.ContainsKey(id))
			{
				m_ticks.Remove(id);
			}
			return this;
		}

		/// <summary>
		/// 清除所有帧刷新触发器
		/// </summary>
		public void ClearTick()
		{
			m_ticks.Clear();
		}

		private void FireTick(float deltaTime)
		{
			// Invokes each registered tick with this agent and the frame's deltaTime through
			// Helper.RefreshMapValue.
			Helper.RefreshMapValue<int, Action<Agent, float>>(m_ticks, tick => tick.Invoke(this, deltaTime));
		}
		#endregion

		#region Method
		/// <summary>
		/// 设置层级（用于屏蔽碰撞,死亡挤兵场景使用）
		/// </summary>
        public void SetLayer(string name)
		{
            // The name is kept so FindAgentsByLayer can match it; the layer number is then applied
            // to every object in the hierarchy.
            m_layer = name;
            SetLayer(this.transform, LayerMask.NameToLayer(m_layer));
		}
        /// <summary>
        /// Depth-first over the whole subtree. A null root ends that branch.
        /// </summary>
        private void SetLayer(Transform root, int layer)
        {
            if (root != null)
            {
                root.gameObject.layer = layer;
                foreach (Transform child in root)
                {
                    SetLayer(child, layer);
                }
            }
        }

		/// <summary>
		/// 设置标记（用于屏蔽碰撞,死亡挤兵场景使用）
		/// </summary>
        protected void SetTag(string tag)
		{
			SetTag(this.transform, tag);
		}
		/// <summary>
		/// Same recursion as SetLayer, applied to tags.
		/// </summary>
		private void SetTag(Transform root, string tag)
		{
			if (root != null)
			{
				root.gameObject.tag = tag;
				foreach (Transform child in root)
				{
					SetTag(child, tag);
				}
			}
		}

		/// <summary>
		/// 设置颜色
		/// </summary>
		public void SetColor(Color color)
		{
			if (gameObject != null)
			{
				OnSetColor(color);
			}
		}

		/// <summary>
		/// Sets the color on the material of each renderer in the hierarchy, including nested ones.
		/// </summary>
		protected virtual void OnSetColor(Color color)
		{
			Renderer[] renderer = gameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer rd in renderer)
			{
				rd.material.color = color;
			}
		}
		#endregion

		#region T
		/// <summary>
		/// 转换 (大游戏里不建议使用,有类型安全风险)
		/// </summary>
		public T As<T>() where T : Agent
		{
			// Returns null when this agent is not a T.
			return this as T;
		}
		#endregion

		#region Method Manager
		/// <summary>
		/// Needs an asset or a placeholder request; otherwise it returns m_isCreated unchanged. The
		/// placeholder path builds a capsule and skips OnCreate. A cached object is used as it is,
		/// while a bundle asset is cloned. An existing placeholder passes its transform to the real
		/// object and is then destroyed. If registering fails, both objects are released and false
		/// is returned.
		/// </summary>
		protected bool Create(GameObject goParent, GameObject goAsset, string aliasName, bool isManage, bool isFaker, bool isCache)
		{
			if (goAsset != null || isFaker)
			{
				m_aliasName = aliasName;
				bool isReplaceFaker = false;
				if (isFaker)
				{
					m_fakerObject = Helper.CreatePrimitive(goParent, PrimitiveType.Capsule, aliasName);
				}
				else
				{
					if (isCache)
					{
						//克隆对象（isCache，则为直接从缓存获取的，已经是克隆后的原始对象,千万不能乱处理）
						m_realObject = goAsset;
						m_realObject.name = aliasName;
						m_realObject.SetActive(true);
					}
					else
					{
						m_realObject = Helper.CloneGameObject(goAsset, aliasName);
					}
					if (m_fakerObject != null)
					{
						isReplaceFaker = true;
						m_realObject.transform.position = m_fakerObject.transform.position;
						m_realObject.transform.rotation = m_fakerObject.transform.rotation;
						m_realObject.transform.localScale = m_fakerObject.transform.localScale;
						// The placeholder phase may already have registered this agent. Attach
						// fails when the alias is already registered, including by this agent, so
						// the agent must be detached before it is registered again below.
						Detach();
						Helper.DestroyGameObject(ref m_fakerObject);
					}
					OnCreate();
				}
				Helper.MakeParent(goParent, gameObject);
				m_isCreated = true;
				if (isManage)
				{
					//添加到管理器
					m_isCreated = Attach();
				}
				if (m_isCreated)
				{
					// OnReplaceFaker runs only when a real object replaced a placeholder and
					// registration succeeded.
					if (isReplaceFaker) OnReplaceFaker();
				}
				else
				{
					//释放未挂接的物体
					OnDestroy();
					Helper.DestroyGameObject(ref m_realObject);
					Helper.DestroyGameObject(ref m_fakerObject);
				}
			}
			return m_isCreated;
		}
		#endregion

		#region Method Action
		/// <summary>
		/// 心跳派发
		/// </summary>
		internal void Update(float deltaTime)
		{
			// Order matters: the pipeline runs first, then events see this frame's progress, then
			// OnUpdate, then the ticks. Inactive objects are skipped entirely.
			if (gameObject != null && gameObject.activeSelf)
			{
				m_pipeLine.Update(deltaTime);
				FireEvent();
				OnUpdate(deltaTime);
				FireTick(deltaTime);
			}
		}
		#endregion

		#region Method Manager
		/// <summary>
		/// Destroys only children that are still created, through the manager, then empties the
		/// list; the children's m_Parent links are not reset.
		/// </summary>
		public void Clean()
		{
			foreach (Agent child in m_Children)
			{
				if (child.isCreated) Manager<Agent>.singleton.Destroy(child);
			}
			m_Children.Clear();
		}

		/// <summary>
		/// 销毁
		/// </summary>
		public bool Destroy()
		{
			// Returns false if the agent was never created or was already destroyed. When
			// Cache.Retain accepts the real object, the field is nulled so that DestroyGameObject
			// skips it. Children are unlinked but not destroyed here; use Clean for that.
			if (isCreated)
			{
				//从管理器移除
				Detach();
				OnDestroy();
				//unity:销毁资源只能用g_/go_类型的对象，unity的destroy方法对prefab资源会销毁，对资源或者实例化后的对象只会设置为空
				if (m_supportCache && m_realObject != null && Cache.Retain(m_bundleName, m_realObject, m_cacheCapcity, m_delayTime))
				{
					m_realObject = null;
				}
				Helper.DestroyGameObject(ref m_realObject);
				Helper.DestroyGameObject(ref m_fakerObject);
				m_isCreated = false;
				m_Children.Clear();
				return true;
			}
			return false;
		}

		/// <summary>
		/// 显示
		/// </summary>
		public void Show()
		{
			// Activates the object before OnShow, so the Lua side sees it already active.
			if (gameObject != null)
			{
				gameObject.SetActive(true);
				OnShow();
			}
		}

		/// <summary>
		/// 显示指定节点
		/// </summary>
		public void ShowNode(params string[] paths)
		{
			// Paths are resolved from the agent's root through Helper.FindGameObjectByPath; paths
			// that are not found are skipped.
			foreach (var path in paths)
			{
				GameObject go = GetGameObject(path);
				if (go != null) go.SetActive(true);
			}
		}

		/// <summary>
		/// 隐藏
		/// </summary>
		public void Hide()
		{
			if (gameObject != null)
			{
				gameObject.SetActive(false);
				OnHide();
			}
		}

		/// <summary>
		/// 隐藏指定节点
		/// </summary>
		public void HideNode(params string[] paths)
		{
			foreach (var path in paths)
			{
				GameObject go = GetGameObject(path);
				if (go != null) go.SetActive(false);
			}
		}

		/// <summary>
		/// 挂接
		/// </summary>
		public bool Attach()
		{
			// Fails if any agent, including this one, is already registered under this alias.
			// Created children are registered before the parent, without their own duplicate
			// check.
			Agent agent = FindAgent(name);
			if (agent == null)
			{
				int count = m_Children.Count;
				for (int i = 0; i < count; ++i)
				{
					Agent child = m_Children[i];
					if (child.isCreated)
					{
						Manager<Agent>.singleton.Attach(child);
					}
				}
				Manager<Agent>.singleton.Attach(this);
				return true;
			}
			return false;

		}

		/// <summary>
		/// 摘除
		/// </summary>
		public void Detach()
		{
			// Unregisters created children first and then this agent.
			int count = m_Children.Count;
			for (int i = 0; i < count; ++i)
			{
				Agent child = m_Children[i];
				if (child.isCreated)
				{
					Manager<Agent>.singleton.Detach(child);
				}
			}
			Manager<Agent>.singleton.Detach(this);
		}
		#endregion

		#region Method Transform
		/// <summary>
		/// 归对位
		/// </summary>
		public Agent MoveBy(Vector3 delta)
		{
			// Adds a world-space offset; the height is not adjusted.
			if (gameObject != null)
			{
				gameObject.transform.position += delta;
			}
			return this;
		}

		/// <summary>
		/// 归对位
		/// </summary>
		public Agent MoveBy(Vector2 delta)
		{
			// Maps the vector's y to world z and sets the height from the ground: (1, 2) moves by
			// x +1, z +2.
			return MoveBy(delta.x, delta.y);
		}

		/// <summary>
		/// 沿朝向移动
		/// </summary>
		public Agent MoveBy(float delta)
		{
			// Moves along the full 3D forward vector, so a tilted object also changes height.
			if (gameObject != null)
			{
				gameObject.transform.position += gameObject.transform.forward * delta;
			}
			return this;
		}

		/// <summary>
		/// 缓动移动（方位x、方位y、原始y）
		/// </summary>
		public Agent MoveBy(float xDelta, float yDelta, float zDelta)
		{
			// Raw world offset with no ground adjustment, despite the other overloads.
			if (gameObject != null)
			{
				gameObject.transform.position += new Vector3(xDelta, yDelta, zDelta);
			}
			return this;
		}

		/// <summary>
		/// 归对位
		/// </summary>
		public Agent MoveBy(float xDelta, float zDelta)
		{
			if (gameObject != null)
			{
				// Offsets x and z, then replaces y with the ground height at the new spot: from
				// (0, 5, 0), a move of (1, 2) lands at (1, ground(1, 2), 2).
				Vector3 target = gameObject.transform.position + new Vector3(xDelta, 0, zDelta);
				target.y = Helper.GetHeight("ground", target.x, target.z);
				gameObject.transform.position = target;
			}
			return this;
		}

		/// <summary>
		/// 移动至某固定位置
		/// </summary>
		public Agent MoveTo(Vector3 position)
		{
			if (gameObject != null)
			{
				gameObject.transform.position = position;
			}
			return this;
		}

		/// <summary>
		/// 移动至某固定位置
		/// </summary>
		public Agent MoveTo(float fX, float fY, float fZ)
		{
			if (gameObject != null)
			{
				gameObject.transform.position = new Vector3(fX, fY, fZ);
			}
			return this;
		}

		/// <summary>
		/// 移动至某固定位置
		/// </summary>
		public Agent MoveTo(Vector2 position)
		{
			if (gameObject != null)
			{
				// The Vector2's y is world z; height comes from the ground under the target.
				float height = Helper.GetHeight("ground", position.x, position.y);
				gameObject.transform.position = new Vector3(position.x, height, position.y);
			}
			return this;
		}

		/// <summary>
		/// 移动至某地图固定位置
		/// </summary>
		public Agent MoveTo(float fX, float fZ)
		{
			return MoveTo(new Vector2(fX, fZ));
		}

		/// <summary>
		/// 缩放值
		/// </summary>
		public Agent ScaleBy(Vector3 delta)
		{
			// Adds to local scale: a scale of (1, 1, 1) plus (0.5, 0, 0) gives (1.5, 1, 1).
			if (gameObject != null)
			{
				gameObject.transform.localScale += delta;
			}
			return this;
		}

		/// <summary>
		/// 缩放值
		/// </summary>
		public Agent ScaleBy(float xDelta, float yDelta, float zDelta)
		{
			if (gameObject != null)
			{
				gameObject.transform.localScale += new Vector3(xDelta, yDelta, zDelta);
			}
			return this;
		}

		/// <summary>
		/// 缩放值
		/// </summary>
		public Agent ScaleBy(float delta)
		{
			if (gameObject != null)
			{
				// Uniform add: a scale of 1 with delta 0.5 becomes 1.5 on every axis.
				gameObject.transform.localScale += new Vector3(delta, delta, delta);
			}
			return this;
		}

		/// <summary>
		/// 缩放差值
		/// </summary>
		public Agent ScaleTo(Vector3 scale)
		{
			if (gameObject != null)
			{
				gameObject.transform.localScale = scale;
			}
			return this;
		}

		/// <summary>
		/// 缩放差值
		/// </summary>
		public Agent ScaleTo(float xScale, float yScale, float zScale)
		{
			if (gameObject != null)
			{
				gameObject.transform.localScale = new Vector3(xScale, yScale, zScale);
			}
			return this;
		}

		/// <summary>
		/// 缩放差值
		/// </summary>
		public Agent ScaleTo(float scale)
		{
			if (gameObject != null)
			{
				gameObject.transform.localScale = new Vector3(scale, scale, scale);
			}
			return this;
		}

		/// <summary>
		/// 旋转
		/// </summary>
		public Agent Rotate(Vector3 axis, float angle)
		{
			if (gameObject != null)
			{
				// Unity's Transform.Rotate defaults to local space.
				gameObject.transform.Rotate(axis, angle);
			}
			return this;
		}

		/// <summary>
		/// 归对位
		/// </summary>
		public Agent RotateBy(float x, float y, float z)
		{
			if (gameObject != null)
			{
				// Adds to the Euler angles read back from the current rotation: (0, 90, 0) plus
				// (0, 30, 0) gives (0, 120, 0). Unity may report equivalent angles other than
				// those last set.
				Vector3 eulerAngle = this.rotate;
				eulerAngle.x += x;
				eulerAngle.y += y;
				eulerAngle.z += z;
				gameObject.transform.localRotation = Quaternion.Euler(eulerAngle);
			}
			return this;
		}

		/// <summary>
		/// 旋转至某固定角度
		/// </summary>
		public Agent RotateTo(float x, float y, float z)
		{
			if (gameObject != null)
			{
				Vector3 eulerAngle = new Vector3(x, y, z);
				gameObject.transform.localRotation = Quaternion.Euler(eulerAngle);
			}
			return this;
		}
		
		/// <summary>
		/// 设置朝向
		/// </summary>
		public Agent Forward(Vector3 forward)
		{
			if (gameObject != null)
			{
				// A zero input stays zero after normalizing and is skipped; the assignment is also
				// skipped when the facing is already equal.
				forward = forward.normalized;
				if (forward.magnitude > 0.00001f && gameObject.transform.forward != forward)
				{
					gameObject.transform.forward = forward;
				}
			}
			return this;
		}

		/// <summary>
		/// 设置朝向
		/// </summary>
		public Agent Forward(float x, float y, float z)
		{
			return Forward(new Vector3(x, y, z));
		}

		/// <summary>
		/// 设置朝向
		/// </summary>
		public Agent Forward(Vector2 forward)
		{
			// Vector2 y maps to world z, and the vertical part is zero.
			return Forward(new Vector3(forward.x, 0, forward.y));
		}
		
		/// <summary>
		/// 设置朝向
		/// </summary>
		public Agent Forward(float x, float z)
		{
			return Forward(new Vector3(x, 0, z));
		}
		
		/// <summary>
		/// 向某点
		/// </summary>
		public Agent ForwardTo(Vector3 at, bool isHud = true)
		{
			if (gameObject != null)
			{
				// Points from the object toward at. With isHud set, the height difference is
				// dropped, so the object only turns about the vertical axis. From the origin
				// toward (3, 4, 4), the facing becomes (0.6, 0, 0.8).
				Vector3 forward = at - gameObject.transform.position;
				if (isHud) forward.y = 0;
				Forward(forward);
			}
			return this;
		}

		/// <summary>
		/// 向某点
		/// </summary>
		public Agent ForwardTo(float x, float z)
		{
			return ForwardTo(new Vector3(x, 0, z), true);
		}
		
		/// <summary>
		/// 向某点
		/// </summary>
		public Agent ForwardTo(Vector2 at)
		{
			return ForwardTo(new Vector3(at.x, 0, at.y), true);
		}

		/// <summary>
		/// 从某点
		/// </summary>
		public Agent ForwardFrom(Vector3 at, bool isHud = true)
		{
			if (gameObject != null)
			{
				// The reverse of ForwardTo: the object faces away from at.
				Vector3 forward = gameObject.transform.position - at;
				if (isHud) forward.y = 0;
				Forward(forward);
			}
			return this;
		}

		/// <summary>
		/// 从某点
		/// </summary>
		public Agent ForwardFrom(float x, float z)
		{
			return ForwardFrom(new Vector3(x, 0, z), true);
		}
		#endregion

		#region Method Action
		/// <summary>
		/// 投送一个动作
		/// </summary>
		/// <param name="actions"></param>
		public Agent PostAction(params TAction[] actions)
		{
			// Each non-null action is handed to the pipeline, and only an accepted action is bound
			// to this agent and locks it. PostAction, SendAction and RunAction differ only in the
			// pipeline call, and RunAction leaves actionLocked alone.
			foreach (var action in actions)
			{
				if (action != null)
				{
					if (m_pipeLine.Post(action))
					{
						this.actionLocked = true;
						action.RunWithTarget(this);
					}
				}
			}
			return this;
		}

		/// <summary>
		/// 发送一个动作(下一帧执行)
		/// </summary>
		public Agent SendAction(params TAction[] actions)
		{
			foreach (var action in actions)
			{
				if (action != null)
				{
					if (m_pipeLine.Send(action))
					{
						this.actionLocked = true;
						action.RunWithTarget(this);
					}
				}
			}
			return this;
		}

		/// <summary>
		/// 直接运行动作
		/// </summary>
		public Agent RunAction(params TAction[] actions)
		{
			foreach (var action in actions)
			{
				if (action != null)
				{
					if (m_pipeLine.Run(action))
					{
						action.RunWithTarget(this);
					}
				}
			}
			return this;
		}

		/// <summary>
		/// 运行动作列表（类似注入，不会记录到动作进程中）
		/// </summary>
		public Agent RunActionImmediate(params TAction[] actions)
		{
			foreach (var action in actions)
			{
				if (action != null)
				{
					// Binds the action and runs its begin and end hooks back to back in this call,
					// with Reset given its full duration in between. Neither the pipeline nor
					// actionLocked is touched.
					action.RunWithTarget(this);
					action.OnBegin();
					action.Reset(action.duration, false);
					action.OnEnd();
				}
			}
			return this;
		}
		
		/// <summary>
		/// 情清动作队列
		/// </summary>
		public void ClearAction()
		{
			// The lock is released only when the pipeline reports that it cleared something.
			if (m_pipeLine.Clear())
			{
				this.actionLocked = false;
			}
		}

		/// <summary>
		/// 停止当前动作
		/// </summary>
		public void StopAction()
		{
			// Leaves actionLocked unchanged; Stop is the member that clears it.
			m_pipeLine.Stop();
		}

		/// <summary>
		/// 取消指定动作
		/// </summary>
		public bool CancelAction(TAction action)
		{
			return m_pipeLine.CancelAction(action);
		}

		/// <summary>
		/// 取消指定类型动作
		/// </summary>
		public uint CancelAction<T>() where T : TAction
		{
			return m_pipeLine.CancelAction<T>();
		}

		/// <summary>
		/// 取消所有动作
		/// </summary>
		public uint CancelAllAction()
		{
			return m_pipeLine.CancelAllAction();
		}

		/// <summary>
		/// 判断动作在运行中
		/// </summary>
		public bool IsAction<T>() where T : TAction
		{
			return m_pipeLine.IsAction<T>();
		}
		
		/// <summary>
		/// 获取当前动作类型
		/// </summary>
		public string GetActionType()
		{
			return m_pipeLine.GetActionType();
		}
		/// <summary>
		/// 获取当前活动动作
		/// </summary>
		public T GetRunAction<T>() where T : TAction
		{
			return m_pipeLine.GetRunObject<T>();
		}
		#endregion

		#region Method Hierarchy
		/// <summary>
		/// 查找孩子
		/// </summary>
		public Agent FindChild(string strName)
		{
			// Linear search of direct children by alias; a null name returns null.
			Agent go = null;
			if (strName != null)
			{
				go = m_Children.Find(goTarget => goTarget.name == strName);
			}
			return go;
		}
		
		/// <summary>
		/// 增加孩子
		/// </summary>
		public bool AddChild(Agent cChild, bool makeParent = true)
		{
			// Duplicate detection compares the child's GameObject name with existing aliases;
			// Create names its objects after the alias, so the two normally match. The child is
			// not removed from an earlier parent here; MakeParent does that.
			if (cChild != null && null != cChild.gameObject && FindChild(cChild.gameObject.name) == null)
			{
				if (makeParent)
				{
					Helper.MakeParent(gameObject, cChild.gameObject);
				}
				m_Children.Add(cChild);
				cChild.m_Parent = this;
				return true;
			}
			return false;
		}

		/// <summary>
		/// 移除孩子
		/// </summary>
		public bool RemoveChild(string strName, bool isDestroy = true)
		{
			// With isDestroy the child is destroyed through the manager before being unlinked;
			// otherwise it is only unlinked.
			Agent child = FindChild(strName);
			if (child != null)
			{
				if (isDestroy) Manager<Agent>.singleton.Destroy(child);
				child.m_Parent = null;
				m_Children.Remove(child);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 嫁接
		/// </summary>
		public void MakeParent(Agent parent)
		{
			// Leaves the old parent without being destroyed. If the new parent already has a child
			// with this name, AddChild returns false and this agent is left with no parent.
			if (m_Parent != null) m_Parent.RemoveChild(name, false);
			parent.AddChild(this, true);
		}
		#endregion

		#region Method Lua
		/// <summary>
		/// Every hook goes through one Lua function named "InvokeLua", with the type name, alias
		/// and hook name placed before the extra arguments. OnShow on an Agent aliased "hero"
		/// passes ("Agent", "hero", "OnShow"). Nothing is sent while there is no Lua state.
		/// </summary>
		protected void InvokeLua(string fucName, params object[] args)
		{
			if (AppBase.MainState != null)
			{
				object[] param = new object[args.Length + 3];
				param[0] = m_typename;
				param[1] = name;
				param[2] = fucName;
				for (int i = 0; i < args.Length; ++i)
				{
					param[i + 3] = args[i];
				}
				AppBase.InvokeLua("InvokeLua", false, param);
			}
		}
		#endregion

		#region Method Resource
		/// <summary>
		/// 加载Bundle中的资源（最标准的资源加载方式）
		/// </summary>
		protected T LoadAsset<T>(ManifestType manifestType, string bundleName) where T : UnityEngine.Object
		{
			// An empty name returns null. The bundle suffix is appended when it appears nowhere in
			// the name, and the asset name inside the bundle is derived from the bundle name.
			if (string.IsNullOrEmpty(bundleName))
			{
				return null;
			}
			if (bundleName.LastIndexOf(Resource.bundleSuffix) == -1)
			{
				bundleName += Resource.bundleSuffix;
			}
			//加载AB包
			string assetName = Helper.GetAssetNameFromBundleName(bundleName);
			return AssetLoader.LoadAsset<T>(manifestType, bundleName, assetName);
		}
		/// <summary>
		/// 异步加载Bundle中的资源（最标准的资源加载方式）
		/// </summary>
		protected void LoadAssetAsync<T>(ManifestType manifestType, string bundleName, Action<T, object[]> cbComplete, params object[] args) where T : UnityEngine.Object
		{
			// An empty name returns without calling cbComplete.
			if (string.IsNullOrEmpty(bundleName))
			{
				return;
			}
			if (bundleName.LastIndexOf(Resource.bundleSuffix) == -1)
			{
				bundleName += Resource.bundleSuffix;
			}
			//加载AB包
			string assetName = Helper.GetAssetNameFromBundleName(bundleName);
			AssetLoader.LoadAssetAsync<T>(manifestType, bundleName, assetName, cbComplete, args);
		}

		/// <summary>
		/// 加载角色
		/// </summary>
		protected bool LoadAgent(ManifestType manifestType, string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime)
		{
			// Cache first, then the bundle; isCache tells Create whether the object is already an
			// instance. An error is logged when neither source yields an object.
			m_cacheCapcity = cacheCapcity;
			m_delayTime = delayTime;
			//标准流程
			GameObject go = Cache.Utilize(bundleName);
			bool isCache = (go != null);
			if (m_supportCache)
			{
				m_bundleName = bundleName;
			}
			if (!isCache)
			{
				go = LoadAsset<GameObject>(manifestType, bundleName);
			}
			if (go != null)
			{
				if (!this.Create(goParent, go, aliasName, isManage, false, isCache))
				{
	            	return false;
				}
				return true;
			}
			Debugger.LogError("当前资源[{0}]不存在", bundleName);
			return false;
		}

		/// <summary>
		/// 加载角色(异步)
		/// </summary>
		protected void LoadAgentAsync<T>(ManifestType manifestType, string bundleName, string aliasName, GameObject goParent, bool isManage, int cacheCapcity, float delayTime, Action<T, object[]> call, params object[] args) where T : Agent, new()
		{
			// A cache hit completes at once, within this call. Otherwise a placeholder capsule is
			// created, and registered if isManage, while the bundle loads.
			m_cacheCapcity = cacheCapcity;
			m_delayTime = delayTime;
			//标准流程
			GameObject go = Cache.Utilize(bundleName);
			if (m_supportCache)
			{
				m_bundleName = bundleName;
			}
			if (go == null)
			{
				this.Create(goParent, null, aliasName, isManage, true, false);  //角色的Bundle.Name==name
				// The extra arguments are packed in the exact order Complete unpacks them: alias,
				// parent, isManage, isCache, callback, caller args.
				this.LoadAssetAsync<GameObject>(manifestType, bundleName, Complete<T>, aliasName, goParent, isManage, false, call, args);
			}
			else
			{
				Complete<T>(go, aliasName, goParent, isManage, true, call, args);
			}
		}
		/// <summary>
		/// Unpacks by position, so any change to the packing in LoadAgentAsync must be mirrored
		/// here. If the asset is null, nothing happens: the placeholder stays and the callback
		/// never runs.
		/// </summary>
		private void Complete<T>(GameObject goAsset, params object[] args) where T : Agent
		{
			string aliasName = args[0] as string;
			GameObject goParent = args[1] as GameObject;
			bool isManage = (bool)args[2];
			bool isCache = (bool)args[3];
			Action<T, object[]> call = args[4] as Action<T, object[]>;
			object[] atgs = args[5] as object[];
			if (goAsset != null)
			{
				if (this.Create(goParent, goAsset, aliasName, isManage, false, isCache))
				{
					OnLoadComplete(call, atgs);
				}
            }
        }
		#endregion

		#region Helper Method
		protected static Agent FindAgent(string name)
		{
			// Lookup by alias in the manager singleton, the same key that Attach checks.
			return Manager<Agent>.singleton.Find(name);
		}

		public static T FindAgent<T>(Predicate<T> match) where T : Agent
		{
			return Manager<Agent>.singleton.Find(match);
		}

		public static List<T> FindAgents<T>(Predicate<T> match) where T : Agent
		{
			return Manager<Agent>.singleton.FindAll(match);
		}

		public static List<T> FindAgentsByLayer<T>(string layer) where T : Agent
		{
			// Matches the name stored by SetLayer; agents never given a layer have an empty layer.
			return Manager<Agent>.singleton.FindAll<T>(agent => agent.layer == layer);
		}

		public static List<T> FindTargets<T>(float x, float y, float range) where T : Agent
		{
			return FindTargets<T>(new Vector2(x, y), range);
		}

		public static List<T> FindTargets<T>(Vector2 center, float range) where T : Agent
		{
			// Ground-plane distance, with the range inclusive: from center (0, 0) with range 5, an
			// agent at (3, 4) is exactly 5 away and is included.
			return Manager<Agent>.singleton.FindAll<T>(role => Vector2.Distance(center, role.position) <= range);
		}

		public static T FindNearestTarget<T>(float x, float y, float range) where T : Agent
		{
			return FindNearestTarget<T>(new Vector2(x, y), range);
		}

		public static T FindNearestTarget<T>(Vector2 center, float range) where T : Agent
		{
			// Null when nothing is in range. The strict comparison keeps the earliest of equally
			// near targets.
			List<T> targets = FindTargets<T>(center, range);
			if (targets.Count == 0)
			{
				return null;
			}
			int index = 0;
			float distance = float.MaxValue;
			for (int i = 0; i < targets.Count; ++i)
			{
				float d = Vector2.Distance(targets[i].position, center);
				if (d < distance)
				{
					distance = d;
					index = i;
				}
			}
			return targets[index];
		}

		public GameObject GetGameObject(GameObject goRoot, string goPath)
		{
			return Helper.FindGameObjectByPath(goRoot, goPath);
		}

		public GameObject GetGameObject(string goPath)
		{
			return GetGameObject(gameObject, goPath);
		}

		public Component GetComponent(GameObject goRoot, string goPath, string cmpType)
		{
			GameObject go = GetGameObject(goRoot, goPath);
			if (go != null)
			{
				return go.GetComponent(cmpType);
			}
			return null;
		}

		public Component GetComponent(string goPath, string cmpType)
		{
			return GetComponent(gameObject, goPath, cmpType);
		}

		public Component AddComponent(GameObject goRoot, string goPath, string cmpType)
		{
			// Returns an existing component of that type name if present. Otherwise the type is
			// resolved through Helper.GetType and added. Null when the path is not found.
			GameObject go = GetGameObject(goRoot, goPath);
			if (go != null)
			{
				Component result = go.GetComponent(cmpType);
				if (result != null)
				{
					return result;
				}
				Type type = Helper.GetType(cmpType);
				return go.AddComponent(type);
			}
			return null;
		}

		public Component AddComponent(string goPath, string cmpType)
		{
			return AddComponent(gameObject, goPath, cmpType);
		}
		public Component AddComponent(string cmpType)
		{
			return AddComponent(gameObject, null, cmpType);
		}

		public T GetComponent<T>(GameObject goRoot, string goPath) where T : Component
		{
			GameObject go = GetGameObject(goRoot, goPath);
			if (go != null)
			{
				return go.GetComponent<T>();
			}
			return null;
		}

		public T GetComponent<T>(string goPath) where T : Component
		{
			return GetComponent<T>(gameObject, goPath);
		}

		public T AddComponent<T>(GameObject goRoot, string goPath, bool isForce) where T : Component
		{
			// With isForce, another component is added even when one already exists.
			GameObject go = GetGameObject(goRoot, goPath);
			if (go != null)
			{
				T result = go.GetComponent<T>();
				if (result != null && !isForce)
				{
					return result;
				}
				return go.AddComponent<T>();
			}
			return null;
		}

		public T AddComponent<T>(string goPath, bool isForce) where T : Component
		{
			return AddComponent<T>(gameObject, goPath, isForce);
		}
		public T AddComponent<T>(bool isForce) where T : Component
		{
			return AddComponent<T>(gameObject, null, isForce);
		}

		/// <summary>
		/// Builds a slash path by climbing parents until it reaches the node whose name equals this
		/// agent's alias, which is left out. Under root "hero" with body/hand, the hand gives
		/// "body/hand", and the root itself gives null. If no such ancestor exists, every ancestor
		/// name is included.
		/// </summary>
		public string GetPathByGameObject(GameObject goTarget)
		{
			string result = null;
			if (goTarget != null && goTarget.name != name)
			{
				string temp = GetPathByComponment(goTarget.transform.parent);
				if (temp != null)
				{
					result = string.Format("{0}/{1}", temp, goTarget.name);
				}
				else
				{
					result = goTarget.name;
				}
			}
			return result;
		}

		public string GetPathByComponment(Component cmpTarget)
		{
			return (cmpTarget != null) ? GetPathByGameObject(cmpTarget.gameObject) : null;
		}
		#endregion

		#region Play Action
		/// <summary>
		/// 通过名称获取动作
		/// </summary>
		public AnimationClip GetAnimationClip(string name)
		{
			// Null for an empty or unknown name.
			if (!string.IsNullOrEmpty(name) && m_animationClips.ContainsKey(name))
			{
				return m_animationClips[name];
			}
			return null;
		}

		/// <summary>
		/// 获取动作长度
		/// </summary>
		public float GetAnimationClipLength(string name, float normalizedTime = 0)
		{
			AnimationClip clip;
			if (!string.IsNullOrEmpty(name) && m_animationClips.TryGetValue(name, out clip))
			{
				// The clip length is scaled by the animator speed and the remaining fraction: 2 s
				// at speed 2 from normalizedTime 0.5 gives 2 / 2 × 0.5 = 0.5 s. Clips exist only
				// when an animator was found.
				return clip.length / m_animator.speed * (1 - normalizedTime);
			}
			return 0;
		}

		/// <summary>
		/// With isPlay false it only reports the duration. When playing, the clip restarts only if
		/// it differs from the current one, has ended, or isForce is set; otherwise the remaining
		/// time is returned. The new name's bool is set true and all others false.
		/// </summary>
		protected virtual float OnPlay(string name = null, bool isPlay = false, float normalizedTime = 0, bool isForce = false)
		{
			AnimationClip clip;
			if (!string.IsNullOrEmpty(name) && m_animationClips.TryGetValue(name, out clip))
			{
				float duration = clip.length / m_animator.speed * (1 - normalizedTime);
				if (isPlay)
				{
					if (m_playClip != clip || m_playTime.isEnd || isForce)
					{
						//重置时间
						m_playTime.Start(duration, 0, false);
						ResetEvent();
						byte find = 0;
						//出去不存在的名字，只提交播放一个动作
						for (int i = 0; i < m_animatorParaeters.Length; ++i)
						{
							string realName = m_animatorParaeters[i].name;
							if (realName == name)
							{
								++find;
								m_animator.SetBool(realName, true);
							}
							else if (m_playClip != null && realName == m_playClip.name)
							{
								++find;
								m_animator.SetBool(realName, false);
							}
							else
							{
								m_animator.SetBool(realName, false);
							}
						}
						// find counts bool matches for the new name and the previous clip. When
						// both exist (find is 2), the controller's transitions are left to act;
						// otherwise the clip is forced through CrossFade with zero blend on layer
						// 0. Switching from "idle" to "run", with both bools present, gives 2; the
						// first play, with no previous clip, gives at most 1.
						if (find != 2)
						{
							m_animator.CrossFade(name, 0, 0, normalizedTime);
						}
						m_playClip = clip;
					}
					else
					{
						// The same clip is still running, so it is left alone and only its
						// remaining time is reported.
						duration = m_playTime.restTime;
					}
				}
				return duration;
			}
			return 0;
		}

		/// <summary>
		/// 播放动作
		/// </summary>
		public float Play(int key, bool isPlay = false, float normalizedTime = 0, bool isForce = false)
		{
			// Resolves the config motion id to a clip name; an unknown id returns 0.
			DMotion motion = UT_Config.Data.Find<DMotion>(key);
			if (motion == null)
			{
				return 0;
			}
			//注意：参数【isPlay】设置为true才会播放动画，如果只是想获取动画播放时长，可保持默认参数false
			return OnPlay(motion.name, isPlay, normalizedTime, isForce);
		}

		/// <summary>
		/// 重置动画播放进度
		/// </summary>
		public bool ResetPlay()
		{
			// Restarts the timer only for a looping clip that has reached its end, and reports
			// whether it did. A clip must already have been played.
			if (m_playClip.isLooping && m_playTime.isEnd)
			{
				m_playTime.Reset(0, false);
				return true;
			}
			return false;
		}

		public virtual void Stop()
		{
			// The base class only releases the action lock; subclasses can extend this.
			this.actionLocked = false;
		}
		#endregion

		#region Play Audio
		/// <summary>
		/// 播放声音
		/// </summary>
		public void PlayAudio(int id)
		{
			// The id's list is created even when the config entry is missing. A non-looping sound
			// always starts a new instance, while a looping sound starts only when none is
			// running. Each sound runs as a delay action, -1 for looping and 0 otherwise, through
			// RunAction, so it never sets actionLocked.
			List<TAction> actions;
			if (m_audios.TryGetValue(id, out actions))
			{
				//覆盖音频
			} else
			{
				actions = new List<TAction>();
				m_audios.Add(id, actions);
			}
			DAudio data = UT_Config.Data.Find<DAudio>(id);
			if (data != null)
			{
				//1. 循环音频没有其他地方使用时才能播放
				if (!data.loop || actions.Count == 0)
				{
					Audio audio = Audio.Create(this, ManifestType.role, data);
					TAction action = TDelay.Create(data.loop ? -1 : 0)
						.SetBegin(BeginAudio, audio)
						.SetEnd(EndAudio, audio);
					actions.Add(action);
					RunAction(action);
				} else
				{
					//循环音频已被使用，不做处理
				}
			}
		}

		/// <summary>
		/// 停止声音
		/// </summary>
		public void StopAudio(int id)
		{
			// Cancels from the end of the list so the loop stays valid even if a cancel removes
			// entries, then forgets the id.
			List<TAction> actions;
			if (m_audios.TryGetValue(id, out actions))
			{
				for (int i = actions.Count - 1; i >= 0; --i)
				{
					CancelAction(actions[i]);
				}
				m_audios.Remove(id);
			}
		}

		/// <summary>
		/// With isPlay false it only reports the sound's length without starting it.
		/// </summary>
		private float BeginAudio(TAction action, bool isPlay, params object[] args)
		{
			Audio audio = args[0] as Audio;
			if (audio == null) return 0;
			if (isPlay) { OnBeginAudio(audio); }
			return audio.length;
		}

		private float EndAudio(TAction action, bool isPlay, params object[] args)
		{
			Audio audio = args[0] as Audio;
			if (audio == null) return 0;
			// Only a real end removes the finished action from the id's list and releases the
			// audio.
			if (isPlay)
			{
				List<TAction> actions;
				m_audios.TryGetValue(audio.id, out actions);
				actions.Remove(action);
				OnEndAudio(audio);
			}
			return 0;
		}

		/// <summary>
		/// Override points for how a sound is started and released; the base versions play the
		/// audio and destroy it.
		/// </summary>
		protected virtual void OnBeginAudio(Audio audio) { audio.Play(); }
		protected virtual void OnEndAudio(Audio audio) { audio.Destroy(); }
		#endregion
	}
}
