/*
 * Turns paint requests at world points into batched draws on InkCanvas surfaces. Paint moves this
 * object to each point and casts a ray along direction. A sphere of the brush radius then probes
 * the nearest hit on the configured layer, and every canvas found gets a PaintJob queued under its
 * UUID. Each Update drains every active canvas's queue through one shared PaintJobBatch, issuing a
 * multi-point draw whenever the batch fills or the brush texture changes. Init sets the layer,
 * direction and distance used for painting, and both Init and Clear drop all queued jobs and
 * statistics.
 */
using Assets.Target.App.Game.Utils;
using Es.InkPainter;
using System;
using System.Collections.Generic;
using UnityEngine;
using UT_Utility;
using Vector3 = UnityEngine.Vector3;

namespace CyneTra
{
    /// <summary>
    /// One queued stroke: the brush to use and the world hit point it lands on.
    /// </summary>
    internal class PaintJob
    {
        public PaintJob()
        {

        }

        public Brush Brush { get; set; }
        public Vector3 Pos { get; set; }
    }

    /// <summary>
    /// Collects points that share one brush texture into parallel lists so they go out in a single
    /// Paint_MultipleUV call. Index i of each list belongs to the same job.
    /// </summary>
    internal class PaintJobBatch
    {
        public PaintJobBatch(int capcity)
        { 
            Capacity = capcity;
            PositionList = new List<Vector3>(Capacity);
            ScaleList = new List<float>(Capacity);
            ColorList = new List<Color>(Capacity);
        }

        /// <summary>
        /// 批处理的数据量上限
        /// </summary>
        public int Capacity { get; private set; }
        /// <summary>
        /// 笔刷
        /// </summary>
        public Brush Brush { get; private set; }
        /// <summary>
        /// 位置队列
        /// </summary>
        public List<Vector3> PositionList { get; private set; }
        /// <summary>
        /// 缩放队列
        /// </summary>
        public List<float> ScaleList { get; private set; }
        /// <summary>
        /// 颜色队列
        /// </summary>
        public List<Color> ColorList { get; private set; }

        /// <summary>
        /// 以本批次绘制
        /// </summary>
        /// <param name="inkCanvas"></param>
        public void Paint(InkCanvas inkCanvas)
        {
            // increased performance by limiting draw calls.
            inkCanvas.Paint_MultipleUV(Brush, PositionList.ToArray(), ScaleList.ToArray(), ColorList.ToArray());
            // Emptying the batch after the draw lets it be reused for the next group or the next
            // canvas.
            Clear();
        }

        /// <summary>
        /// 尝试添加
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        public bool TryAddPaintJob(PaintJob job)
        {
            // Refuses the job when the batch is full or its brush texture differs, and the caller
            // must flush and retry. Scale and colour are kept per job, but the draw uses the first
            // job's Brush.
            if (PositionList.Count >= Capacity)
                return false;
            if (Brush != null && Brush.BrushTexture != job.Brush.BrushTexture)
                return false;
            // The first accepted job fixes the brush for the whole batch until Clear.
            if (null == Brush)
                Brush = job.Brush;

            PositionList.Add(job.Pos);
            ScaleList.Add(job.Brush.Scale);
            ColorList.Add(job.Brush.Color);
            return true;
        }

        /// <summary>
        /// 本批次当前包含的任务数据量
        /// </summary>
        public int Count { get { return this.PositionList.Count; } }

        /// <summary>
        /// 清理所有数据
        /// </summary>
        public void Clear()
        {
            Brush = null;
            PositionList.Clear();
            ScaleList.Clear();
            ColorList.Clear();
        }
    }

    public class PaintController : MonoBehaviour
    {
        /// <summary>
        /// Per-canvas statistics: Paint receives the number of jobs drained in a frame and Batch
        /// the number of draw calls they took.
        /// </summary>
        public class PaintCounter
        {
            public PaintCounter()
            {
                Paint = new FloatCounter();
                Batch = new FloatCounter();
            }
            public FloatCounter Paint { get; protected set; }
            public FloatCounter Batch { get; protected set; }
        }

        /// <summary>
        /// Passed to each new per-canvas DQueue.
        /// </summary>
        private static readonly int DEFAULT_PAINT_JOB_QUEUE_CAPACITY = 1024;
        /// <summary>
        /// Most points per batched draw; this evaluates to 64.
        /// </summary>
        private static readonly int DEFAULT_PAINT_JOB_BATCH_RENDERING_CAPACITY = Mathf.Min(64, 64);
        private const bool SHOW_DEBUG_LINE = true;
        /// <summary>
        /// Size of both hit buffers. The NonAlloc casts store at most this many hits and report
        /// none beyond it.
        /// </summary>
        private const int HIT_BUFFER_SIZE = 128;

        private static PaintController m_singleton;

        /// <summary>
        /// World-space direction of the ray, set by Init. It is also the sweep direction of the
        /// sphere probe.
        /// </summary>
        public Vector3 direction;
        public float distance;
        public bool multipleGround;

        [SerializeField,SetProperty("LayerMask")]
        private string m_layerMask;
        [SerializeField,SetProperty("EndPoint")]
        private Vector3 m_endPoint;
        [SerializeField,SetProperty("HitPoint")]
        private Vector3 m_hitPoint;

        public Color colliderColor = new Color(Color.green.r, Color.green.g, Color.green.b, 0.5f);
        public Color rayDefaultColor = Color.green;
        public Color rayHitColor = Color.red;

        /// <summary>
        /// Layer index for m_layerMask, -1 until resolved. Both the LayerMask setter and
        /// CreateRayPaint resolve it with LayerMask.NameToLayer.
        /// </summary>
        private int m_layerMaskIndex = -1;
        [SerializeField,SetProperty("Radius")]
        private float m_radius = 1;

        private RaycastHit[] m_rayHitBuffer = new RaycastHit[HIT_BUFFER_SIZE];
        private RaycastHit[] m_sphereHitArray = new RaycastHit[HIT_BUFFER_SIZE];

        /// <summary>
        /// Canvases that own a queue; Update draws each of them every frame. EnsureGetPaintQueue
        /// adds them along with their queue and counter, and only ClearPaintData removes them.
        /// </summary>
        private HashSet<InkCanvas> mActiviedInkCanvasMap = new HashSet<InkCanvas>();
        /// <summary>
        /// Job queues keyed by InkCanvas.UUID, while the set and the statistics are keyed by the
        /// canvas object.
        /// </summary>
        private Dictionary<UInt32, DQueue<PaintJob>> mPaintQueueMap = new Dictionary<UInt32, DQueue<PaintJob>>();
        /// <summary>
        /// One batch shared by all canvases. DrawInkCanvas flushes it before returning, so points
        /// never carry over from one canvas to another.
        /// </summary>
        private PaintJobBatch mPaintBatch = new PaintJobBatch(DEFAULT_PAINT_JOB_BATCH_RENDERING_CAPACITY);
        public Dictionary<InkCanvas, PaintController.PaintCounter> PaintStatistic = new Dictionary<InkCanvas, PaintCounter>();
        

        protected void Log(string format, params object[] para)
        {
        }

        /// <summary>
        /// Returns the scene's existing PaintController, or creates one on a new GameObject kept
        /// across scene loads. The result is cached, and an instance found in the scene is not
        /// marked DontDestroyOnLoad.
        /// </summary>
        public static PaintController Singleton
        {
            get
            {
                if (m_singleton == null)
                {
                    m_singleton = UnityEngine.Object.FindObjectOfType<PaintController>();
                    if (m_singleton == null)
                    {
                        var singletonGO = new GameObject("PaintController");
                        m_singleton = singletonGO.AddComponent<PaintController>();
                        DontDestroyOnLoad(m_singleton);
                    }
                }
                return m_singleton;
            }
        }

        public string LayerMask
        {
            get { return m_layerMask; }
            // Resolving the index here means a new layer name takes effect on the next raycast.
            private set { 
                m_layerMask = value;
                m_layerMaskIndex = UnityEngine.LayerMask.NameToLayer(m_layerMask);
            }
        }

        public float Radius
        {
            get { return m_radius; }
            private set { m_radius = value; }
        }

        public Vector3 EndPoint
        {
            get { return m_endPoint; }
            private set { m_endPoint = value; }
        }

        public Vector3 HitPoint
        {
            get { return m_hitPoint; }
            private set { m_hitPoint = value; }
        }

        /// <summary>
        /// Only when multipleGround is set, draws a sphere at the last HitPoint with the last brush
        /// radius to show the probe area.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!multipleGround)
            {
                return;
            }

            var originalColor = Gizmos.color;
            Gizmos.color = colliderColor;
            Gizmos.DrawSphere(HitPoint, Radius);
            Gizmos.color = originalColor;
        }

        private void Update()
        {
            foreach (var canvas in mActiviedInkCanvasMap)
            {
                DrawInkCanvas(canvas);
            }
        }

        /// <summary>
        /// Drops every queue, statistic and pending batch point; paint already on canvases is left
        /// as is.
        /// </summary>
        private void ClearPaintData()
        {
            mActiviedInkCanvasMap.Clear();
            PaintStatistic.Clear();
            mPaintQueueMap.Clear();
            mPaintBatch.Clear();
        }

        /// <summary>
        /// Returns the canvas's queue. On first use it creates the queue and registers the canvas
        /// for drawing and statistics at the same time.
        /// </summary>
        private DQueue<PaintJob> EnsureGetPaintQueue(InkCanvas inkCanvas)
        {
            DQueue<PaintJob> inkCanvasPaintQueue = null;
            if (!mPaintQueueMap.TryGetValue(inkCanvas.UUID, out inkCanvasPaintQueue))
            {
                inkCanvasPaintQueue = new DQueue<PaintJob>(DEFAULT_PAINT_JOB_QUEUE_CAPACITY);
                mActiviedInkCanvasMap.Add(inkCanvas);
                PaintStatistic.Add(inkCanvas, new PaintCounter());
                mPaintQueueMap[inkCanvas.UUID] = inkCanvasPaintQueue;
            }

            return inkCanvasPaintQueue;
        }

        /// <summary>
        /// Queues a job for the InkCanvas on the hit transform. A null brush, a null transform or a
        /// transform without an InkCanvas drops the request silently.
        /// </summary>
        private void FillDrawDict(Brush brush, Transform traget, Vector3 pos)
        {
            if (null == brush) return;

            if (null == traget) return;
            InkCanvas inkCanvas = traget.GetComponent<InkCanvas>();
            if (null == inkCanvas) return;

            DQueue<PaintJob> inkCanvasPaintQueue = EnsureGetPaintQueue(inkCanvas);

            var job = new PaintJob();
            job.Brush = brush;
            job.Pos = pos;
            inkCanvasPaintQueue.Enqueue(job);
        }

        private void AddDrawTask(Brush brush, Transform target, Vector3 point)
        {
            FillDrawDict(brush, target, point);
        }

        /// <summary>
        /// Casts from this object's position along direction, up to distance, on m_layerMask's
        /// layer, and keeps the closest hit. With a brush, it then sweeps a sphere of the brush
        /// radius from that point with zero length. Every layer-matching collider found gets a job
        /// at the same HitPoint, so one point may paint more than one canvas.
        /// </summary>
        private void CreateRayPaint(Brush brush)
        {
            Log("CreateRayPaint.begin");
            EndPoint = transform.position + direction * distance;
            Debug.DrawLine(transform.position, EndPoint, this.rayDefaultColor);

            if (m_layerMaskIndex < 0)
                m_layerMaskIndex = UnityEngine.LayerMask.NameToLayer(m_layerMask);
            // Mask with only the resolved layer bit set, e.g. layer 8 gives 256.
            int layerMask = 1 << m_layerMaskIndex;

            var ray = new Ray(transform.position, direction);
            int num = Physics.RaycastNonAlloc(ray, this.m_rayHitBuffer, distance, layerMask);
            RaycastHit? rayHitInfo = null;
            for (int i = 0; i < num; i++)
            {
                // Hits on other layers are logged and skipped; among matching hits only the
                // nearest is kept.
                if (this.m_rayHitBuffer[i].transform.gameObject.layer == m_layerMaskIndex)
                {
                    if (!rayHitInfo.HasValue || this.m_rayHitBuffer[i].distance < rayHitInfo.Value.distance)
                        rayHitInfo = this.m_rayHitBuffer[i];
                    continue;
                }
                Debugger.LogError("Raycast.ray layer not with mask:{0}", this.m_rayHitBuffer[i].transform.name);
            }
            Log("CreateRayPaint.RayHitCount={0}", num);

            if (rayHitInfo.HasValue)
            {
                this.HitPoint = rayHitInfo.Value.point;
                Debug.DrawLine(transform.position, HitPoint, this.rayHitColor);

                if (null == brush)
                {
                    return;
                }

                Log("CreateRayPaint.rayhit=[{0}, {1}, {2}]", HitPoint.x, HitPoint.y, HitPoint.z);

                // OnDrawGizmos later draws the radius stored here.
                this.Radius = brush.Radius;
                var circleRay = new Ray(this.HitPoint, direction);
                num = Physics.SphereCastNonAlloc(circleRay, this.Radius, this.m_sphereHitArray, 0, layerMask);
                Log("CreateRayPaint.SphereHitCount={0}", num);
                for (int i = 0; i < num; i++)
                {
                    var hitInfo = this.m_sphereHitArray[i];
                    if (hitInfo.transform.gameObject.layer == m_layerMaskIndex)
                    {
                        Log("CreateRayPaint.SphereHit=[{0}, {1}, {2}]", HitPoint.x, HitPoint.y, HitPoint.z);
                        this.AddDrawTask(brush, hitInfo.transform, HitPoint);
                    }
                    else
                    {
                        Debugger.LogError("Raycast.sphere layer not with mask:{0}", hitInfo.transform.name);
                    }
                }
            }
        }

        /// <summary>
        /// Drains the canvas's whole queue in one frame and returns the number of draw calls. A
        /// refused job triggers a flush and is added again to the now empty batch. With 150 jobs of
        /// one texture and capacity 64, flushes happen at jobs 65 and 129, plus a final one for 22
        /// points: 3 calls.
        /// </summary>
        private int DrawInkCanvas(InkCanvas inkCanvas)
        {
            // Every canvas in mActiviedInkCanvasMap has a queue here, since EnsureGetPaintQueue
            // adds both together.
            DQueue<PaintJob> inkCanvasPaintQueue = mPaintQueueMap[inkCanvas.UUID];
            int paintingCommands = 0;
            int paintJobCount = inkCanvasPaintQueue.Count;
            
            // handle paint job
            while (inkCanvasPaintQueue.Count > 0)
            {
                var job = inkCanvasPaintQueue.Dequeue();
                var bAdd = mPaintBatch.TryAddPaintJob(job);
                // 当前批次机满
                if (!bAdd)
                {
                    Log("PaintBatch[{0}]", mPaintBatch.Count);
                    mPaintBatch.Paint(inkCanvas);
                    mPaintBatch.TryAddPaintJob(job);
                    ++paintingCommands;
                }
            }
            // 把批次剩余的绘制掉
            if (mPaintBatch.Count > 0)
            {
                Log("PaintBatch[{0}]", mPaintBatch.Count);
                mPaintBatch.Paint(inkCanvas);
                ++paintingCommands;
            }

            // The counters receive the job count taken before draining and the number of draw
            // calls made.
            PaintCounter counter = null;
            if (PaintStatistic.TryGetValue(inkCanvas, out counter))
            {
                counter.Paint.Input(paintJobCount);
                counter.Batch.Input(paintingCommands);
            }

            return paintingCommands;
        }


        #region APIS

        /// <summary>
        /// Configures the ray and layer, then discards all queued jobs and statistics. In this
        /// class multipleGround only affects gizmo drawing.
        /// </summary>
        public void Init(string layerMask, Vector3 direction, float distance, bool multipleGround = false)
        {
            LayerMask = layerMask;
            this.direction = direction;
            this.distance = distance;
            this.multipleGround = multipleGround;
            ClearPaintData();
        }

        /// <summary>
        /// Calls ReleasePaint on every InkCanvas in the scene, then drops all pending paint data.
        /// </summary>
        public void Clear()
        {
            foreach(var inkCanvas in GameObject.FindObjectsOfType<InkCanvas>())
            {
                inkCanvas.ReleasePaint();
            }
            ClearPaintData();
        }

        /// <summary>
        /// A null brush or array is refused with an error log. For each point the transform moves
        /// there to serve as the ray origin, so the object stays at the last point. The queued jobs
        /// are drawn on the next Update.
        /// </summary>
        public void Paint(Brush brush, params Vector3[] pointArray)
        {
            if (brush == null || pointArray == null)
            {
                Debug.LogError("不能进行绘制，笔刷或点为空");
                return;
            }

            for (var i = 0; i < pointArray.Length; ++i)
            {
                transform.position = pointArray[i];
                CreateRayPaint(brush);
            }
        }
        #endregion
    }
}
