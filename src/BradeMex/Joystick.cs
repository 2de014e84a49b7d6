/*
 * Manages on-screen virtual joysticks built from UI objects, each forwarding direction input to
 * one attached IController. A static list holds every joystick by GameObject name: Register finds
 * or creates one from a path, and Open, Close, Refresh and Unregister look it up by name. The
 * static Refresh(deltaTime) must run each frame to drive them all. Pointer triggers convert screen
 * points through GetAxis into a knob offset clamped to the radius and pass it to the controller.
 * The per-frame refresh eases the knob back after release, polls the press event through PressKey
 * and calls the controller's OnUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UT_UI;
using UT_Utility;
using CyneTra;
using Assets.Target.App.Game.Utils;
using uLua;

namespace BradeMex
{
    /// <summary>
    /// Two input sources can be active together: m_isTouched tracks a pointer held on the joystick
    /// and m_isPressed tracks the direction reported by the press event; either counts as Touched
    /// while the joystick is open.
    /// </summary>
    public class Joystick
    {
        // 脚本实例
        private GameObject m_gameObject = null;

        // 当前被控制的目标对象
        private GameObject m_goTarget = null;

        // 主摄像机
        private Camera m_mainCamera = null;

        // UI画布
        private Canvas m_canvas = null;

        // 是否已经被触摸
        private bool m_isTouched = false;

        // 是否已经被按压
        private bool m_isPressed = false;

        // 触摸区域
        private RectTransform m_rtJoystick = null;

        // 摇杆区域
        private RectTransform m_rtToucher = null;

        // 摇杆区域
        private CanvasGroup m_canvasGroup = null;

        // 摇杆原始位置
        private Vector2 m_ptOriginal = Vector2.zero;

        // 更新摇杆位置
        private Vector2 m_ptUpdate = Vector2.zero;

        // 容器位置
        private Vector2 m_ptContainer = Vector2.zero;

        // 归位时间累计变量
        private float m_escapeTime = 0.0f;

        // 当前摇杆控制器
        private IController m_iController = null;

        // 半径
        private float m_radius = 100.0f;

        // 回退弹性时间
        private float m_tweenTime = 0.2f;

        // 透明度
        private float m_alpha = 0.5f;

        // 是否固定摇杆位置
        private bool m_fixedToucher = false;

        // 是否固定摄像机视角
        private bool m_fixedCamera = false;

        // 处理光晕事件
        private System.Action<GameObject, Vector2, bool> m_haloEvent = null;

        // 触发事件
        private System.Action<System.Action<float, float>> m_pressEvent = null;

        // 光晕
        private GameObject m_halo = null;

        /// <summary>
        /// Starts true, so a freshly registered joystick takes input before any Open call; OnClose
        /// clears it, which stops the per-frame refresh and the pointer handlers.
        /// </summary>
        private bool m_isOpened = true;

        // 摇杆列表
        private static List<Joystick> m_joysticks = new List<Joystick>();

        // 触摸索引
        public int TouchID = -1;

        // 构造函数
        public Joystick()
        {
        }

        // 获取摇杆名称
        public string name
        {
            get
            {
                if (m_gameObject == null)
                {
                    return string.Empty;
                }
                return m_gameObject.name;
            }
        }

        // 获取控制对象
        [NoToLuaAttribute]
        public GameObject Target
        {
            get
            {
                return m_goTarget;
            }
        }

        // 获取主摄像机
        [NoToLuaAttribute]
        public Camera MainCamera
        {
            get
            {
                return m_mainCamera;
            }
        }

        // 获取UI画布
        public Canvas canvas
        {
            // Fetched on first use and cached; a null result is looked up again on the next
            // access. GetAxis needs its worldCamera to map screen points.
            get
            {
                // 如果UI画布不存在
                if (m_canvas == null)
                {
                    // 获取UI画布
                    m_canvas = Agent.windows.GetComponent<Canvas>(null);
                }
                return m_canvas;
            }
        }

        // 获取是否隐藏
        public bool isOpened
        {
            get
            {
                return m_isOpened;
            }
        }

        // 获取是否触摸
        public bool Touched
        {
            get
            {
                // A closed joystick reports false even while a touch or press flag is still set.
                return m_isOpened && (m_isTouched || m_isPressed);
            }
        }

        // 获取是否固定摄像机视角
        public bool fixedCamera
        {
            get
            {
                return m_fixedCamera;
            }
        }

        // 获取摇杆个数
        public static int count
        {
            get
            {
                return m_joysticks.Count;
            }
        }

        // 注册摇杆
        public static Joystick Register(
            // 根物体
            GameObject root,

            // 物体路径
            string path,

            // 摇杆半径
            float radius,

            // 回弹时间
            float tweenTime,

            // 透明度
            float alpha,

            // 是否固定触摸器
            bool fixedToucher,

            // 是否固定摄像机
            bool fixedCamera,

            // 触发事件
            System.Action<System.Action<float, float>> pressEvent,

            // 光晕事件
            System.Action<GameObject, Vector2, bool> haloEvent = null
        )
        {
            // 通过物体路径获得文件名称
            string name = Helper.GetFileName(path, string.Empty);

            // 查询摇杆
            Joystick joystick = Find(name);
            // A joystick already registered under the derived name is returned unchanged, and the
            // radius, tween, alpha, flags and events passed in this call are ignored.
            if (joystick == null)
            {
                // 通过体路径获得物体
                GameObject gameObject = Helper.FindGameObjectByPath(root, path);

                // 如果物体存在
                if (gameObject != null)
                {
                    // 创建摇杆
                    joystick = new Joystick();
                    // OnCreate requires children named halo and touch, the latter with a
                    // CanvasGroup and RectTransform. If the path resolves to no object, null is
                    // returned and nothing is registered.
                    joystick.OnCreate(gameObject, radius, tweenTime, alpha, fixedToucher, fixedCamera, pressEvent, haloEvent);

                    // 添加到摇杆列表
                    m_joysticks.Add(joystick);
                }
            }
            return joystick;
        }

        // 开启指定摇杆
        public static void Open(string name)
        {
            Joystick joystick = Find(name);
            // Unknown names are ignored silently, here and in Close and Refresh.
            if (joystick != null)
            {
                joystick.OnOpen();
            }
        }

        // 关闭指定摇杆
        public static void Close(string name)
        {
            Joystick joystick = Find(name);
            if (joystick != null)
            {
                joystick.OnClose();
            }
        }

        // 刷新指定摇杆
        public static void Refresh(string name)
        {
            Joystick joystick = Find(name);
            if (joystick != null)
            {
                // This string overload only forwards OnRefresh to the controller; the per-frame
                // work is in the float overload.
                joystick.OnRefresh();
            }
        }

        // 开启所有摇杆
        public static void OpenAll()
        {
            // 更新所有摇杆
            foreach (Joystick joystick in m_joysticks)
            {
                joystick.OnOpen();
            }
        }

        // 关闭所有摇杆
        public static void CloseAll()
        {
            // 更新所有摇杆
            foreach (Joystick joystick in m_joysticks)
            {
                // Closing deactivates each GameObject, so no pointer events reach it until it is
                // opened again.
                joystick.OnClose();
            }
        }

        // 注销摇杆
        public static bool Unregister(string name)
        {
            // Returns false when no joystick has that name. Otherwise the joystick leaves the list
            // before OnDestroy detaches its triggers, so the per-frame Refresh no longer visits
            // it.
            Joystick joystick = Find(name);
            if (joystick == null)
            {
                return false;
            }

            // 移除垃圾
            m_joysticks.Remove(joystick);

            // 销毁摇杆
            joystick.OnDestroy();
            return true;
        }

        /// <summary>
        /// Saves the camera settings of each joystick's third-person controller (PlayerPrefs Camera_*).
        /// </summary>
        public static void Serialize()
        {
            foreach (Joystick joystick in m_joysticks)
            {
                // GetController's as-cast yields null for any other controller type, so those
                // joysticks are skipped.
                ThirdPerson third = joystick.GetController<ThirdPerson>();
                if (third != null)
                {
                    third.Serialize();
                }
            }
        }

        // 刷新本地范围内的摇杆
        public static void Refresh(float deltaTime)
        {
            // 按键检测性能采样
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.UserInput, "Joystick.Refresh");

            // 更新所有摇杆
            foreach (Joystick joystick in m_joysticks)
            {
                // Joysticks update in registration order.
                joystick.OnRefresh(deltaTime);
            }

            // 按键检测性能采样
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.UserInput, "Joystick.Refresh");
        }

        // 查找摇杆
        public static Joystick Find(string name)
        {
            // 查找本地绑定物体
            return m_joysticks.Find(delegate(Joystick target)
            {
                // Linear search returning the first match, or null when none matches.
                return target.name == name;
            });
        }

        // 获取控制器
        public T GetController<T>() where T : class, IController
        {
            // Null when no controller is attached or when it is not a T.
            return m_iController as T;
        }

        // 绘制窗口时
        protected virtual void OnOpen()
        {
            // 开启绘制和键盘检测
            m_isOpened = true;

            // 激活物体
            if (m_gameObject != null)
            {
                // Reactivating the object lets its pointer triggers fire again.
                m_gameObject.SetActive(true);
            }

            // 如果控制器存在
            if (m_iController != null)
            {
                m_iController.OnOpen();
            }
        }

        // 关闭窗口时
        protected virtual void OnClose()
        {
            // 关闭绘制和键盘检测
            m_isOpened = false;

            // 关闭物体
            if (m_gameObject != null)
            {
                m_gameObject.SetActive(false);
            }

            // 如果控制器存在
            if (m_iController != null)
            {
                m_iController.OnClose();
            }
        }

        // 刷新窗口时
        protected virtual void OnRefresh()
        {
            // 如果控制器存在
            if (m_iController != null)
            {
                m_iController.OnRefresh();
            }
        }

        // 挂接控制器
        [NoToLuaAttribute]
        public IController AttachController(GameObject goTaget, IController iTarget, params object[] args)
        {
            // 解除之前控制器和之前物体的关系
            if (m_iController != null)
            {
                // The old controller is told to leave before the target changes; for FirstPerson
                // this drops its target reference.
                m_iController.OnExit(this);
            }

            // 控制对象
            if (goTaget != null)
            {
                // A null target keeps the previous one, so DetachController leaves m_goTarget as
                // it was.
                m_goTarget = goTaget;
            }

            // 当前控制器
            IController lastController = m_iController;

            // 添加控制器
            m_iController = iTarget;

            // 如果控制器存在
            if (m_iController != null)
            {
                // OnEnter reads Target and MainCamera from this joystick, so the target must be
                // set first; OnCamera then places the camera at once instead of waiting for a
                // touch.
                m_iController.OnEnter(this, args);

                // 更新摄像机
                m_iController.OnCamera(this);
            }
            // Returning the replaced controller lets a caller restore it later.
            return lastController;
        }

        // 卸除控制器
        [NoToLuaAttribute]
        public IController DetachController()
        {
            return AttachController(null, null);
        }

        /// <summary>
        /// Stores the settings and caches the UI parts. Camera.main is read only here, so a later
        /// change of main camera is not picked up.
        /// </summary>
        protected void OnCreate(
            // 物体
            GameObject gameObject,

            // 半径
            float radius,

            // 回弹时间
            float tweenTime,

            // 透明度
            float alpha,

            // 是否固定触摸器
            bool fixedToucher,

            // 是否固定摄像机
            bool fixedCamera,
            
            // 触发事件
            System.Action<System.Action<float, float>> pressEvent,

            // 光晕事件
            System.Action<GameObject, Vector2, bool> haloEvent)
        {

            // 物体
            m_gameObject = gameObject;

            // 半径
            m_radius = radius;

            // 回弹时间
            m_tweenTime = tweenTime;

            // 光晕事件
            m_haloEvent = haloEvent;

            // 触发事件
            m_pressEvent = pressEvent;

            // 透明度
            m_alpha = alpha;

            // 光晕
            m_halo = Helper.FindGameObjectByPath(m_gameObject, "halo");

            // 黑圈隐藏
            m_halo.SetActive(false);

            // 更新主摄像机
            if (m_mainCamera == null)
            {
                // 获取场景主摄像机
                m_mainCamera = Camera.main;
            }

            // 触摸区域
            m_rtJoystick = m_gameObject.GetComponent<RectTransform>();
            // m_ptOriginal is the rest position the container eases back to after release;
            // m_ptContainer follows the finger when a drag passes the radius.
            m_ptContainer = m_ptOriginal = m_rtJoystick.anchoredPosition;

            // 获取子控件
            GameObject touchGameObject = Helper.FindGameObjectByPath(m_gameObject, "touch");
            // The touch child is the knob: its RectTransform moves to the clamped offset, and its
            // CanvasGroup alpha goes to m_alpha while pressed and eases to 1.0 after release.
            m_canvasGroup = touchGameObject.GetComponent<CanvasGroup>();
            m_rtToucher = touchGameObject.GetComponent<RectTransform>();

            // 透明度
            m_canvasGroup.alpha = 0.8f;

            // 挂接事件
            Helper.AddTrigger(m_gameObject, EventTriggerType.PointerDown, OnPointerDown);
            // The triggers sit on the root object, so a press anywhere on its rect starts input,
            // not only a press on the knob.
            Helper.AddTrigger(m_gameObject, EventTriggerType.Drag, OnDrag);
            Helper.AddTrigger(m_gameObject, EventTriggerType.PointerUp, OnPointerUp);

            // 归位时间重置
            m_escapeTime = 0.0f;

            // 是否固定摇杆位置
            m_fixedToucher = fixedToucher;

            // 是否固定摄像机视角
            m_fixedCamera = fixedCamera;
        }

        /// <summary>
        /// Removes the three triggers and drops the object and camera references; with m_gameObject
        /// null, Find no longer matches the old name.
        /// </summary>
        protected void OnDestroy()
        {
            // 移除事件
            Helper.RemoveTrigger(m_gameObject, EventTriggerType.PointerDown);
            Helper.RemoveTrigger(m_gameObject, EventTriggerType.Drag);
            Helper.RemoveTrigger(m_gameObject, EventTriggerType.PointerUp);

            // 清空变量
            m_mainCamera = null;
            m_gameObject = null;
        }

        private void OnRefresh(float deltaTime)
        {
            // The whole frame is skipped while closed, before the touch child exists, or when
            // UIWindow.HitTest returns non-null; this includes the easing, the press event and the
            // controller's OnUpdate.
            if (!m_isOpened || m_rtToucher == null || UIWindow.HitTest() != null)
            {
                return;
            }

            // 摇杆
            if (!m_isTouched)
            {
                // 如果已经开启
                if ((m_escapeTime >= 0.0f) && (m_escapeTime < m_tweenTime))
                {
                    // 归位时间累计
                    m_escapeTime += deltaTime;

                    // 归位波动参数
                    float fGrade = m_escapeTime / m_tweenTime;

                    // 拖拽点移动
                    Vector2 ptCurrent = Vector2.Lerp(m_ptUpdate, Vector2.zero, fGrade);
                    // m_escapeTime restarts at 0 on release and grows by deltaTime. With
                    // m_tweenTime 0.2 and 0.05-second frames, fGrade goes 0.25, 0.5, 0.75, 1.0,
                    // easing the knob to centre, the container to m_ptOriginal and alpha from
                    // m_alpha to 1. Lerp clamps fGrade, so a last frame past 1 lands exactly. A
                    // tween time of 0 fails the range test and goes straight to the reset branch,
                    // so nothing is divided by zero.
                    if (m_haloEvent != null)
                    {
                        // 按键检测性能采样
                        SmartProfiler.singleton.BeginSample(SmartProfiler.Category.UserInput, "Joystick.HaloEvent");
                        // The halo callback gets the eased offset and Touched, which can still be
                        // true here from the press event.
                        m_haloEvent.Invoke(m_halo, ptCurrent, Touched);
                        SmartProfiler.singleton.EndSample(SmartProfiler.Category.UserInput, "Joystick.HaloEvent");
                    }
                    m_rtToucher.anchoredPosition = ptCurrent;

                    // 容器移动
                    m_rtJoystick.anchoredPosition = Vector2.Lerp(m_ptContainer, m_ptOriginal, fGrade);

                    // 透明度
                    m_canvasGroup.alpha = Mathf.Lerp(m_alpha, 1.0f, fGrade);
                }

                // 否则重置
                else
                {
                    // 拖拽点重置
                    m_ptUpdate = Vector2.zero;

                    // 容器移动
                    m_ptContainer = m_ptOriginal;

                    // 黑圈隐藏
                    m_halo.SetActive(false);
                }
            }

            // 如果控制器存在
            if (m_iController != null)
            {
                // The press event is polled every frame with PressKey as its callback, so a
                // direction it reports reaches the controller before OnUpdate uses it in the same
                // frame.
                if (m_pressEvent != null) m_pressEvent(PressKey);
                m_iController.OnUpdate(this, deltaTime);
            }
        }

        protected void OnPointerDown(BaseEventData data)
        {
            // Presses are ignored while closed or when UIWindow.HitTest returns non-null.
            if (!m_isOpened || UIWindow.HitTest() != null)
            {
                return;
            }

            PointerEventData pointerEventData = data as PointerEventData;

            // 黑圈显示
            m_halo.SetActive(true);

            // 触摸区域
            Vector2 ptScreen = pointerEventData.position;
            // GetAxis can also drag the container and fires the halo event before m_isTouched is
            // set, so that event sees the previous Touched state.
            m_ptUpdate = GetAxis(ptScreen);
            m_rtToucher.anchoredPosition = m_ptUpdate;
            m_canvasGroup.alpha = m_alpha;

            // 记录触摸索引
            TouchID = pointerEventData.pointerId;

            // 如果尚未被触摸
            if (!m_isTouched)
            {
                // Only the first press of a touch begins control, and only with a controller that
                // authorizes; otherwise m_isTouched stays false and OnDrag ignores the following
                // drags.
                if (m_iController != null)
                {
                    // 如果控制器授权
                    if (m_iController.OnAuthorize())
                    {
                        // 判断已经被触摸
                        m_isTouched = true;

                        // 开始控制
                        m_iController.OnBegin(this, m_rtToucher.anchoredPosition.x, m_rtToucher.anchoredPosition.y);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the knob and calls OnControl followed by OnCamera, so the camera follows the
        /// finger within the event instead of waiting for the frame update.
        /// </summary>
        protected void OnDrag(BaseEventData data)
        {
            if (!m_isOpened || UIWindow.HitTest() != null)
            {
                return;
            }

            // 如果已经被触摸
            if (m_isTouched)
            {
                PointerEventData pointerEventData = data as PointerEventData;

                // 触摸区域
                Vector2 ptScreen = pointerEventData.position;
                m_ptUpdate = GetAxis(ptScreen);
                m_rtToucher.anchoredPosition = m_ptUpdate;

                // 控制摄像机
                if (m_iController != null)
                {
                    // 如果控制器授权
                    if (m_iController.OnAuthorize())
                    {
                        // 控制摄像机
                        m_iController.OnControl(this, m_ptUpdate.x, m_ptUpdate.y);

                        // 更新摄像机
                        m_iController.OnCamera(this);
                    }
                }
            }
        }

        protected void OnPointerUp(BaseEventData data)
        {
            // A release is always handled while touched, even if the joystick was closed or
            // hit-tested meanwhile, so m_isTouched cannot stay set; an untouched release is
            // dropped under the same conditions as a press.
            if (!m_isTouched && (!m_isOpened || UIWindow.HitTest() != null))
            {
                return;
            }

            PointerEventData pointerEventData = data as PointerEventData;

            // 判断已经被触摸
            m_isTouched = false;

            // 触摸区域
            Vector2 ptScreen = pointerEventData.position;
            // This release offset is where the return easing starts, and m_escapeTime is reset
            // just after to restart it.
            m_ptUpdate = GetAxis(ptScreen);

            // 重置稽核变量
            m_escapeTime = 0.0f;

            // 如果控制器存在
            if (m_iController != null)
            {
                // 如果控制器授权
                if (m_iController.OnAuthorize())
                {
                    // 结束控制
                    m_iController.OnEnd(this, m_ptUpdate.x, m_ptUpdate.y);
                }
            }

            // 重置触摸索引
            TouchID = -1;
        }

        /// <summary>
        /// Maps a screen point into the joystick's local space and returns an offset no longer than
        /// m_radius. It moves the whole joystick when the point lies beyond the radius and
        /// m_fixedToucher is off.
        /// </summary>
        private Vector2 GetAxis(Vector2 position)
        {
            // 轴输入坐标
            Vector2 ptInput = Vector2.zero;

            // 转换屏幕坐标至触摸区域坐标
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_rtJoystick, position, canvas.worldCamera, out ptInput);

            // 点到原点的距离
            float fDistance = ptInput.magnitude;

            // 将半径限制在最大值内
            float fRadius = Mathf.Min(m_radius, fDistance);

            // 将输入坐标规范化(即输入点到原点的距离为一个单位)
            ptInput.Normalize();

            // 用内滚球
            float x = ptInput.x;
            // y is rebuilt from x so (x, y) stays unit length, with the sign of the input; a zero
            // y gives -1. With m_radius 100, local point (300, 400) has distance 500, unit
            // direction (0.6, 0.8), y √(1 − 0.36) = 0.8 and offset (60, 80). At the exact origin
            // Normalize leaves zero, ptEx becomes (0, -1) and fRadius 0, so the offset is still
            // zero.
            float y = Mathf.Sqrt(1.0f - x * x) * (ptInput.y > 0.0f ? 1.0f : -1.0f);
            Vector2 ptEx = new Vector2(x, y);
            // Continuing the example: distance 500 exceeds the radius by 400, so an unfixed
            // joystick shifts its container by (0.6, 0.8) × 400 = (240, 320), keeping the knob
            // under the finger; the shifts accumulate until release eases the container back.
            ptInput = ptEx * fRadius;

            // 如果没有固定住触摸器
            if (!m_fixedToucher && fDistance > m_radius)
            {
                // 移动摇杆
                m_ptContainer += ptEx * (fDistance - fRadius);

                // 摇杆匀速移动
                m_rtJoystick.anchoredPosition = m_ptContainer;
            }

            // 如果存在光环则进行触发
            if (m_haloEvent != null)
            {
                m_haloEvent.Invoke(m_halo, ptInput, Touched);
            }
            return ptInput;
        }

        /// <summary>
        /// Turns the direction reported by the press event into controller calls. For (1, 0), (1,
        /// 0), (0, 0) it calls OnBegin, then OnControl, then OnEnd. It skips a null check on
        /// m_iController because it is only passed in from OnRefresh after that check.
        /// </summary>
        private void PressKey(float fX, float fY)
        {
            // 方向非空
            float magnitude = fX * fX + fY * fY;
            // The squared length is compared with 1e-06, so a direction shorter than about 0.001
            // counts as released.
            if (magnitude > 1e-06f)
            {
                // 如果该速度方向控制尚未被控制
                if (!m_isPressed)
                {
                    // 修改该速度方向控制为监听状态
                    m_isPressed = true;

                    // 提交速度初始化方法
                    m_iController.OnBegin(this, fX, fY);
                }

                // 如果该速度方向控制已经被控制
                else
                {
                    // 提交速度方向控制方法
                    m_iController.OnControl(this, fX, fY);
                }
            }

            // 方向为空
            else
            {
                // 如果该速度方向控制已经被控制
                if (m_isPressed)
                {
                    // 提交速度释放方法
                    m_iController.OnEnd(this, fX, fY);

                    // 修改该速度方向控制为未监听界状态
                    m_isPressed = false;
                }
            }
        }
    }
}
