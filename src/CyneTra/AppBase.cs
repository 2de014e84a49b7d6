/*
 * Boots and drives the game as a Unity MonoBehaviour singleton. Awake records the first instance
 * and appends the platform folder to the CDN address. Start can run a native package update, then
 * OnInitInstance sets up data, asset loading, the cache and agents. When Lua is enabled, it also
 * builds a LuaState, loads "main" and calls Enter on the Lua app table. Each Update, LateUpdate
 * and FixedUpdate runs its virtual hook and then ticks the Lua state, turning a nonzero Lua result
 * into a thrown LuaException. Static helpers call Lua through the shared m_mainState and manage a
 * fixed array of network clients indexed by client type.
 */
namespace CyneTra {
	using UnityEngine;
	using UT_Utility;
	using VelleNo;
	using System;
	using uLua;
	using UT_ToLua;
	using UT_Config;
	using UT_UI;

	/// <summary>
	/// 游戏应用程序
	/// <remarks>
	/// 目前主要服务于Lua
	/// 系统对C#,Lua功能代码
	/// [1]逻辑表现
	///		* 平台应用程序的唯一性
	///		* 系统资源初始化
	///		* 系统日志&通用工具
	///		* 系统的服务端口
	///		* 加密通信(Password and Version)
	///		* 性能监控(CPU,Memory,Others)是否有需要写在C#
	/// [2]平台特色概念
	///		* 兼容现在市场上主流的手机平台
	///		* 支持源码级更新
	///		* 支持大块化的热更新(利用Lua的热部署特性可以实现)
	///		* 统一的网络框架
	///		* 统一的界面框架
	///		* 引入绘图Draw2D,Draw2D.UI
	///		* 其他性能优化缓冲处理
	/// </remarks>
	/// </summary>
	public class AppBase : MonoBehaviour {
		/// <summary>
		/// Set by Awake only for the first AppBase; later instances log an error and leave it
		/// unchanged, and OnApplicationQuit clears it.
		/// </summary>
		protected static AppBase m_instance;

		/// <summary>
		/// Static because OnPacketUpdate is a static native callback; holds handle_size/total_size
		/// from the last positive progress report.
		/// </summary>
		private static float m_updateProgress = 0.0f;
		/// <summary>
		/// Last progress value sent to the Lua update window; Update compares it with
		/// m_updateProgress so the window is refreshed only when the value changes.
		/// </summary>
		private float m_refreshProgress = 0.0f;

		// 嵌入一个Lua环境
		protected static LuaState m_mainState = null;

		/// <summary>是否使用本地持久缓冲</summary>
		[NoToLua, HideInInspector, SerializeField]
		public bool isPersistent = true;
		/// <summary>是否使用Lua</summary>
		[NoToLua, HideInInspector, SerializeField]
		public bool useLua = true;
		/// <summary>LUA应用程序</summary>
		[NoToLua, HideInInspector, SerializeField]
		public string luaAppName = "GameApp";
		/// <summary>是否使用更新</summary>
		[NoToLua, HideInInspector, SerializeField]
		public bool useRemote = true;
		/// <summary>更新服务器地址</summary>
		[NoToLua, HideInInspector, SerializeField]
		public string cfgURL = "http://192.168.17.11:2016/game_cdn/";

		/// <summary>
		/// 实例属性
		/// </summary>
		public static AppBase Instance {
			get { return m_instance; }
		}

		/// <summary>
		/// Lua环境上下文
		/// </summary>
		public static LuaState MainState {
			get { return m_mainState; }
		}

		/// <summary>
		/// 获取实例(方便使用基类属性)
		/// </summary>
		public static App GetInstance<App>() where App : AppBase {
			// Uses 'as', so it returns null when there is no instance or the instance is not an
			// App.
			return m_instance as App;
		}

		/// <summary>
		/// 垃圾回收
		/// </summary>
		public static void Collect() {
			// UnloadUnusedAssets只在必要的时候调用
			Resources.UnloadUnusedAssets();
			// 垃圾回收
			System.GC.Collect();
		}

		/// <summary>
		/// 抛出异常
		/// </summary>
		protected void ThrowException() {
			// 获取错误
			if (m_mainState != null) {
				// Index -1 is the top of the Lua stack, where the failed call left its error
				// message.
				string strError = m_mainState.LuaToString(-1);
				m_mainState.LuaPop(2);
				// 获取错误堆栈
				Exception exception = LuaException.luaStack;
				// Cleared so this stack trace is not attached to a later error.
				LuaException.luaStack = null;
				// 抛出异常
				throw new LuaException(strError, exception, 1);
			}
		}
		#region 执行Lua
		/// <summary>
		/// lua外部接口
		/// </summary>
		[NoToLua]
		public static void ReLoad(string file) {
			// Every Lua helper checks m_mainState, which stays null when useLua is false and is
			// nulled again on quit.
			if (m_mainState != null) {
				m_mainState.ReLoad(file);
			}
		}

		/// <summary>
		/// 获取lua的table
		/// </summary>
		[NoToLua]
		public static LuaTable GetTable(string name) {
			return m_mainState != null ? m_mainState.GetTable(name) : null;
		}

		/// <summary>
		/// 调用lua的方法
		/// </summary>
		[NoToLua]
		public static object[] LuaCall(LuaFunction luaFunction, params object[] args) {
			object[] ret = null;
			if (m_mainState != null && luaFunction != null) {
				// BeginPCall returns the stack top before the call; CheckObjects(oldTop) then
				// gathers every value the function left above that top as the result array, before
				// EndPCall.
				int oldTop = luaFunction.BeginPCall();
				int i, cnt = args.Length;
				for (i = 0; i < cnt; i++) {
					luaFunction.Push(args[i]);
				}
				luaFunction.PCall();
				ret = m_mainState.CheckObjects(oldTop);
				luaFunction.EndPCall();
			}
			return ret;
		}

		/// <summary>
		/// 调用lua表的方法
		/// </summary>
		[NoToLua]
		public static object[] LuaCCall(string clsName, string fucName, bool isStatic, params object[] args) {
			object[] ret = null;
			if (m_mainState != null) {
				// The table reference is released right after the call, so each call looks the
				// table up by name again.
				LuaTable table = m_mainState.GetTable(clsName);
				ret = LuaCCall(table, fucName, isStatic, args);
				SafeRelease(ref table);
			}
			return ret;
		}

		/// <summary>
		/// When isStatic is false the table is pushed first, so a colon-style Lua method gets it as
		/// self: LuaCCall(t, "Enter", false, go, true) calls t.Enter(t, go, true).
		/// </summary>
		[NoToLua]
		public static object[] LuaCCall(LuaTable luaTable, string fucName, bool isStatic, params object[] args) {
			object[] ret = null;
			if (m_mainState != null && luaTable != null) {
				LuaFunction func = luaTable.GetLuaFunction(fucName);
				if (func != null) {
					int oldTop = func.BeginPCall();
					if (!isStatic) {
						func.Push(luaTable);
					}
					int i, cnt = args.Length;
					for (i = 0; i < cnt; i++) {
						func.Push(args[i]);
					}
					func.PCall();
					ret = m_mainState.CheckObjects(oldTop);
					func.EndPCall();
					LuaTable MessageTable = GetTable("LMessage");  //常驻内存的message 不释放
				}
				// Runs whether or not the function was found, since SafeRelease ignores null.
				SafeRelease(ref func);
			}
			return ret;
		}

		[NoToLua]
		public static object[] LuaGCall(string name, params object[] args) {
			object[] ret = null;
			// Looked up before the state check; GetFunction already returns null when there is no
			// state.
			LuaFunction func = GetFunction(name);
			if (m_mainState != null && func != null) {
				int oldTop = func.BeginPCall();
				int i, cnt = args.Length;
				for (i = 0; i < cnt; i++) {
					func.Push(args[i]);
				}
				func.PCall();
				ret = m_mainState.CheckObjects(oldTop);
				func.EndPCall();
			}
			SafeRelease(ref func);
			return ret;
		}

		/// <summary>
		/// 执行LUA代码缓冲----需要内存拷贝
		/// </summary>
		[NoToLua]
		public static object[] InvokeLua(string fucName,bool isStatic, params object[] args) {
			// Targets the table named by the instance's luaAppName (default "GameApp"), so Awake
			// must have set m_instance first.
			return LuaCCall(m_instance.luaAppName, fucName,isStatic, args);
		}

		/// <summary>
		/// 内存函数构造
		/// </summary>
		/// <param name="chunk">代码段</param>
		/// <param name="name">对象函数名</param>
		public static LuaFunction CreateFunction(string chunk, string name) {
			if (m_mainState != null) {
				// The chunk must define a global called name; it is run first and that global is
				// then looked up.
				m_mainState.DoString(chunk);
				return m_mainState.GetFunction(name);
			}
			return null;
		}

		/// <summary>
		/// 获取Lua的table里面的事件
		/// </summary>
		protected static LuaEvent GetEvent(string name) {
			if (m_mainState != null) {
				LuaTable table = m_mainState.GetTable(name);
				if (table == null) {
					// Unlike GetTable, which returns null, a missing table is an error here.
					throw new LuaException(string.Format("Lua表{0}不存在", name));
				}
				LuaEvent result = new LuaEvent(table);
				// This local table reference is disposed once the LuaEvent has been built from it.
				table.Dispose();
				table = null;
				return result;
			}
			return null;
		}

		/// <summary>
		/// 获取Lua的全局函数函数
		/// </summary>
		protected static LuaFunction GetFunction(string name) {
			return m_mainState != null ? m_mainState.GetFunction(name) : null;
		}

		/// <summary>
		/// 安全释放
		/// </summary>
		protected static void SafeRelease<T>(ref T luaRef) where T : class, IDisposable {
			// Takes the variable by ref and nulls it, so a second call on the same variable does
			// nothing.
			if (luaRef != null) {
				luaRef.Dispose();
				luaRef = null;
			}
		}
		#endregion
		#region 联网管理
		// 客户端类型
		public const uint GameLogic = 0;
		public const uint Battlefield = 1;
		/// <summary>
		/// Sizes m_clients and bounds every clientType check; only GameLogic (0) and Battlefield
		/// (1) are valid indices.
		/// </summary>
		public const uint ClientCount = 2;

		/// <summary>
		/// Frames counted in the last window of at least one second; read by ShowFPS.
		/// </summary>
		private static long m_FPS = 0;
		// 链接类型
		public static uint LinkType = GameLogic;
		// 链接客户端
		private static Client[] m_clients = new Client[ClientCount];

		/// <summary>
		/// 连接客户端初始化
		/// </summary>
		public static Client CreateClient(uint clientType, int bufferSize) {
			// Out-of-range types return null instead of indexing past the array.
			if (clientType >= ClientCount) {
				return null;
			}

			// Created lazily once per type; later calls return the existing client and ignore
			// bufferSize.
			var client = m_clients[clientType];
			if (client == null) {
				client = new Client(bufferSize);
				m_clients[clientType] = client;
			}
			return client;
		}
		/// <summary>
		/// 连接客户端分发
		/// </summary>
		private static void DispathClient(uint clientType) {
			if (clientType >= ClientCount) {
				return;
			}

			var client = m_clients[clientType];
			if (client != null) {
				// Called for each type from Update, only after the Lua update returned 0.
				client.dispatcher.Dispath();
			}
		}
		/// <summary>
		/// 连接客户端发送信息
		/// </summary>
		public static void SendMessage(uint clientType, Message message) {
			if (clientType >= ClientCount) {
				return;
			}

			var client = m_clients[clientType];
			if (client != null) {
				client.SendMessage(message);
			}
		}
		/// <summary>
		/// 连接客户端发送信息
		/// </summary>
		public static void SendMessage(Message message) {
			// Goes to LinkType, which is the type last passed to Connect, or GameLogic by default.
			SendMessage(LinkType, message);
		}
		/// <summary>
		/// 连接客户端发送空信息
		/// </summary>
		public static void SendEmptyMessage(uint clientType, uint msgType) {
			var msg = Message.CreateEmpty(msgType);
			SendMessage(clientType, msg);
		}
		/// <summary>
		/// 连接客户端发送空信息
		/// </summary>
		public static void SendEmptyMessage(uint msgType) {
			var msg = Message.CreateEmpty(msgType);
			SendMessage(LinkType, msg);
		}
		/// <summary>
		/// 连接客户端连接到服务端
		/// </summary>
		public static void Connect(uint clientType, string strIP, int nPort, Action connected, Action disconnected) {
			if (clientType >= ClientCount) {
				return;
			}

			var client = m_clients[clientType];
			if (client != null) {
				client.Connect(strIP, nPort, connected, disconnected);
			}
			// LinkType changes even if no client exists for this type; SendMessage then does
			// nothing for default-target sends.
			LinkType = clientType;
		}
		/// <summary>
		/// 主动与服务端断开连接
		/// </summary>
		public static void Disconnect(uint clientType) {
			if (clientType >= ClientCount) {
				return;
			}

			var client = m_clients[clientType];
			if (client != null) {
				client.Disconnect();
			}
		}
		#endregion
		private float m_FrameTime;
		private long m_FrameCount;
		/// <summary>
		/// 更新FPS
		/// </summary>
		private void UpdateFPS() {
			float deltaTime = Time.deltaTime;
			// 累计桢数
			m_FrameCount += 1;
			// 统计时间
			m_FrameTime += deltaTime;
			// At 60 fps, about 60 frames of 0.0167 s reach 1.0 and m_FPS becomes 60. The timer
			// resets to 0 rather than keeping the excess.
			if (m_FrameTime >= 1.0f) {
				// 每秒刷新FPS值
				m_FPS = m_FrameCount;
				m_FrameCount = 0;
				m_FrameTime = 0.0f;
			}
		}
		/// <summary>
		/// 显示FPS
		/// </summary>
		private void ShowFPS() {
			Color oldColor = GUI.color;
			int targetFPS = Application.targetFrameRate;
			// Thresholds scale with targetFrameRate. With a target of 30, above 27 is green, above
			// 18 is yellow, and anything else is red.
			if (m_FPS > (targetFPS * 0.9f)) {
				GUI.color = Color.green;
			} else if (m_FPS > (targetFPS * 0.6f)) {
				GUI.color = Color.yellow;
			} else {
				GUI.color = Color.red;
			}
			GUILayout.Label(string.Format("fps: {0}", m_FPS));
			// Restores the colour so the later UIWindow.RenderWindow drawing is not tinted.
			GUI.color = oldColor;
		}
		//ENTER//////////////////////////////////////
		/// <summary>
		/// 打包更新回调
		/// </summary>
		[MonoPInvokeCallback(typeof(Common.packet_update_progress))]
		private static void OnPacketUpdate(string file_path, int handle_size, int total_size) {
			// Positive handle_size is progress, for example 512/2048 = 0.25, logged as 25.000%.
			// For zero or negative values, total_size is logged as the download attempt count.
			if (handle_size > 0) {
				m_updateProgress = (handle_size * 1.0f) / total_size;
				Debugger.Log("当前更新文件[<color=#00ff00>{0}</color>]正常;已更新包大小:{1}/{2}->{3:F3}%", file_path, handle_size, total_size, m_updateProgress * 100);
			} else if (handle_size < 0) {
				Debugger.LogWarning("更新文件[<color=#ff0000>{0}</color>]尚未响应,当前下载次数<color=#00ff00>[{1}]</color>;进入紧急队列,重新下载", file_path, total_size);
			} else {
				Debugger.LogWarning("当前更新文件[<color=#ff0000>{0}</color>]异常,当前下载次数<color=#00ff00>[{1}]</color>;进入紧急队列,重新下载", file_path, total_size);
			}
		}
		/// <summary>
		/// 创建程序应用接口
		/// </summary>
		protected virtual void OnInitInstance(bool isUpdate) {
			// Data, asset loader, cache and agents are set up before Lua, so the Lua Enter call
			// can use them.
			Data.Register();
			// 初始化资源加载器
			AssetLoader.Init(this);
			// 初始化缓存处理
			Cache.Init(this.gameObject);
			Cache.Open();
			// 初始化(代理--无模块)
			Agent.Init(this.gameObject);
			// FPS初始化处理
			m_showFPS = false;

			// Lua setup order matters: search paths, Start, native libraries, OnLoad, stack reset,
			// bindings, coroutines, "main", then Enter.
			if (useLua) {
				m_mainState = new LuaState();
				m_mainState.AddSearchPath(LuaConst.toLuaFolder);
				m_mainState.AddSearchPath(LuaConst.gameFolder);
				m_mainState.AddSearchPath(Resource.configFolder + "Lua/");
				m_mainState.Start();
				m_mainState.OpenLibs(LuaDLL.luaopen_pb);
				m_mainState.OpenLibs(LuaDLL.luaopen_struct);
				m_mainState.OpenLibs(LuaDLL.luaopen_lpeg);
				if (LuaConst.openLuaJson) {
					// Pushes the registry's _LOADED table. Each OpenLibs leaves its module on top,
					// and LuaSetField(-2, ...) pops it into that table, so require finds "cjson"
					// and "cjson.safe".
					m_mainState.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
					m_mainState.OpenLibs(LuaDLL.luaopen_cjson);
					m_mainState.LuaSetField(-2, "cjson");

					m_mainState.OpenLibs(LuaDLL.luaopen_cjson_safe);
					m_mainState.LuaSetField(-2, "cjson.safe");
				}
				if (LuaConst.openLuaSocket) {
					// Registers native loaders as preloads so require("socket.core") and
					// require("mime.core") resolve.
					m_mainState.BeginPreLoad();
					m_mainState.RegFunction("socket.core", LuaDLL.luaopen_socket_core);
					m_mainState.RegFunction("mime.core", LuaDLL.luaopen_mime_core);
					m_mainState.EndPreLoad();
				}
				// While an update is pending, OnLoad is deferred; Update calls it once
				// packet_update_complete reports true.
				if (!isUpdate) {
					OnLoad();
				}
				// Clears the stack, including the _LOADED table pushed above.
				m_mainState.LuaSetTop(0);
				Wrap.LuaBinder.Bind(m_mainState);
				LuaCoroutine.Register(m_mainState, this);
				m_mainState.DoFile("main");
				// Calls Enter with self, this GameObject and isUpdate, so main must have defined
				// the luaAppName table.
				LuaCCall(luaAppName, "Enter", false, this.gameObject, isUpdate);
			} else {
				// 普通加载入口
				if (!isUpdate) {
					OnLoad();
				}
			}
		}
		/// <summary>初始化资源</summary>
		protected virtual void OnLoad() {
		}
		/// <summary>应用程序主要柱体Update
		/// <para>在Unity3D代码驱动整个引擎过程,可以认为一个点,所以所有功能和特性的最核心地方</para>
		/// </summary>
		protected virtual void OnUpdate(float deltaTime) {
		}
		/// <summary>应用程序主要柱体LateUpdate</summary>
		protected virtual void OnLateUpdate(float deltaTime) {
		}
		/// <summary>应用程序主要柱体FixedUpdate</summary>
		protected virtual void OnFixedUpdate(float deltaTime) {
		}
		/// <summary>退出应用程序退出</summary>
		protected virtual void OnExitInstance() {
			// Passes the Lua app table as self; with no Lua state this does nothing.
			LuaCCall(luaAppName, "Exit", false);
		}
		/// <summary>
		/// 激活应用程序
		/// </summary>
		void Awake() {
			Debugger.Log("激活客户端");
			// 判断是否存在多个应用程序
			if (m_instance == null) {
				m_instance = this;
			} else {
				Debugger.LogError("已存在多份应用程序脚本");
			}
			// 创建CDN下载客户端地址
			// 游戏版本非常多,引入支持多平台的布局
			cfgURL = string.Format("{0}{1}/", cfgURL, Resource.platformName);
		}
		/// <summary>
		/// 启动应用程序
		/// </summary>
		void Start() {
			Debugger.Log("启动客户端");
			// 资源的访问支持:本地持久缓冲; 远程CDN
			Resource.isPersistent = isPersistent;
			// Lua的打包下载 async
			// Lua层面对资源的所有操作都转移到C#到执行
			// 打包下载资源
			int result = -1;
			// Keeps the requested setting, because useRemote is overwritten with whether update
			// data exists.
			bool _UD = useRemote;//call useRemote
			if (useRemote) {
				// result > 0 means update data is being fetched, 0 means none, and a negative
				// value means failure, which shows the CDN error box.
				result = Common.packet_update(cfgURL, Resource.dataFolder, OnPacketUpdate);
				// 同步获取是否存在更新数据报
				useRemote = result > 0;
			}
			// 更新检测
			if (_UD && result < 0) {
				// 展示更新的错误信息
				MessageBox.Show(
					// 启动模块
					() => {
					    // Continues startup without an update, since useRemote is now false after
					    // the failed result.
					    OnInitInstance(useRemote);
					},
					// 强制退出
					() => {
					    Application.Quit();
					},
					"CDN<color=#ff00ff>[{0}]</color>连接失败,请检测", cfgURL);
			} else {
				// 正常启动模块
				OnInitInstance(useRemote);
			}
		}
		/// <summary>
		/// 更新应用程序
		/// </summary>
		void Update() {
			// 正常启动模块
			if (useRemote && Common.packet_update_complete(false)) {
				// 预主动关闭模块
				useRemote = false;
				// 模块正常调用
				OnLoad();
				// 加载成功显示进度到100%,包含Lua的逻辑
				if (useLua) {
					Window.invokeLua("UpdateWindow", "Complete");
				}
			}
			// 简要弱检测，忽略必要的关键过程
			if (m_updateProgress != m_refreshProgress)
			{
				// Exact float comparison is enough, because the value is only copied and never
				// recomputed.
				m_refreshProgress = m_updateProgress;
				if (useLua)
				{
					Window.invokeLua("UpdateWindow", "Refresh", m_refreshProgress);
				}
			}
			// 游戏实际上非常简单:资源打包加载->逻辑处理->资源回收
			// 引入高级物理引擎其实就是控制具体物理事件的触发
			// 好比Javascript事件触发
			// 具体看看Update到底发生了什么调用J
			float deltaTime = Time.deltaTime;
			OnUpdate(deltaTime);
			// 刷新Lua
			if (m_mainState != null) {
				// 主Update刷新
				if (m_mainState.LuaUpdate(deltaTime, Time.unscaledDeltaTime) != 0) {
					ThrowException();
				} else {
					for (uint clientType = 0; clientType < ClientCount; ++clientType) {
						DispathClient(clientType);
					}
				}
				// Pops one stack value after LuaUpdate returns 0.
				m_mainState.LuaPop(1);
				m_mainState.Collect();
			}

			// 更新fps
			if (m_showFPS) {
				// Frames are only counted while the display flag is on.
				UpdateFPS();
			}
		}

		/// <summary>
		/// 更新应用程序
		/// </summary>
		void LateUpdate() {
			float deltaTime = Time.deltaTime;
			OnLateUpdate(deltaTime);
			// 刷新Lua
			if (m_mainState != null) {
				// 主Update刷新
				if (m_mainState.LuaLateUpdate() != 0) {
					ThrowException();
				}
				m_mainState.LuaPop(1);
			}
		}

		/// <summary>
		/// 更新应用程序
		/// </summary>
		void FixedUpdate() {
			float deltaTime = Time.deltaTime;
			// 刷新模块
			Module.Update(deltaTime);
			// 刷新模块代理
			Singleton<Manager<Agent>>.singleton.Update(deltaTime);
			// 刷新操纵杆
			BradeMex.Joystick.Refresh(deltaTime);
			// 刷新计划任务
			Timer.Update();
			// 刷新资源缓存
			Cache.Recovery();

			// 定帧刷新资源队列,减少卡顿
			AssetLoader.Resolve();
			//--------------------------------------
			// 以下这个函数才是关键
			OnFixedUpdate(deltaTime);
			// 刷新Lua
			if (m_mainState != null) {
				// 主Update刷新
				if (m_mainState.LuaFixedUpdate(Time.fixedDeltaTime) != 0) {
					ThrowException();
				}
				m_mainState.LuaPop(1);
			}
		}

		// 是否显示FPS
		private bool m_showFPS = false;
		/// <summary>
		/// GUI绘制
		/// </summary>
		protected virtual void OnGUI() {
			// 判定FPS
			if (m_showFPS) {
				ShowFPS();
			}
			// 渲染UI界面
			UIWindow.RenderWindow();
		}

		/// <summary>
		/// 应用程序退出
		/// </summary>
		void OnApplicationQuit() {
			OnExitInstance();
			// 检测是否关闭延迟更新
			if (useRemote && !Common.packet_update_complete(false)) {
				// Stops the native update only if it has not completed.
				Common.packet_update_stop();
			}

			// Teardown starts with Lua Exit in OnExitInstance, while the Lua state and clients
			// still exist.
			Cache.Clean();
			Cache.Close();
			// 清理数据
			Singleton<Manager<Agent>>.singleton.Clear();
			AssetLoader.Clear();
			// 断开所有链接
			for (uint clientType = 0; clientType < ClientCount; ++clientType) {
				Disconnect(clientType);
			}
			// 释放Lua虚拟机
			SafeRelease(ref m_mainState);
			m_instance = null;
			Collect();

			Debugger.Log("退出客户端");
		}
	}
}
