/*
 * Builds a piecewise cubic Hermite curve through a list of Item points (position, unit tangent,
 * weight), then samples it, measures it and walks along it. Build turns each neighbouring pair of
 * items, plus last-to-first when closed, into a Pair holding cubic coefficients. The curve
 * parameter U runs from 0 to section: its integer part picks the Pair and its fraction is the
 * local parameter inside that Pair. Smooth rewrites item weights by solving a linear system over
 * tangents and positions, but a Pair copies the weights when it is constructed, so Build must run
 * after Smooth for the new weights to reach the curve. Arc length comes from numerically
 * integrating each Pair's speed, and GetTargetU turns a signed length into a parameter.
 */
namespace UT_Utility
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary> Hermite曲线 </summary>
    public class Hermite
    {
        /// <summary> 是否为封闭曲线 </summary>
        private bool m_isClose;

        /// <summary> 准心点列表 </summary>
        private List<Item> m_itemList = new List<Item>();

        /// <summary> 控制点列表 </summary>
        private List<Pair> m_pairList = new List<Pair>();

        //私有构造函数
        private Hermite() { }

        /// <summary> 是否为封闭曲线 </summary>
        public bool isClose
        {
            get { return m_isClose; }
        }

        /// <summary> 准心点列表 </summary>
        public List<Item> itemList
        {
            get { return m_itemList; }
        }

        /// <summary> 范围X∈[0, sectino) </summary>
        public int section
        {
            // Open curve with n items gives n-1 pairs, closed gives n; stays 0 until Build has
            // run.
            get { return m_pairList.Count; }
        }

        /// <summary> 通过Hermite曲线积分获取弧长 </summary>
        private static float IntegralByCurve(float U, params object[] args)
        {
            Pair pair = args[0] as Pair;
            // The sampled Item's weight is the derivative's magnitude, i.e. the speed at U, so
            // integrating it over U yields arc length; args[0] is the Pair forwarded by the
            // RomBerg/ArctoU calls.
            return pair.GetValue(U).weight;
        }

        /// <summary> 创建Hermite曲线 </summary>
        /// <param name="args">准心点列表</param>
        [uLua.NoToLua]
        public static Hermite Create(params Item[] args)
        {
            Hermite m = new Hermite();
            // Only stores items; no pairs exist yet, so GetValue returns null until Build is
            // called.
            m.m_itemList.AddRange(args);
            return m;
        }

        /// <summary> 创建Hermite曲线 </summary>
        /// <param name="args">接受数据至少14个尾数为特殊顺序单精度浮点数 [ 世界坐标x, 世界坐标y, 世界坐标z, 切线x, 切线y, 切线z, 权重]</param>
        public static Hermite Create(params float[] args)
        {
            Hermite m = new Hermite();
            // Seven floats per item; leftovers are dropped by the integer division, e.g. 15 floats
            // give 2 items.
            int len = args.Length / 7;

            for (int i = 0; i < len; i++)
            {
                Item item = Item.Create(
                    args[i * 7 + 0], args[i * 7 + 1], args[i * 7 + 2],
                    args[i * 7 + 3], args[i * 7 + 4], args[i * 7 + 5],
                    args[i * 7 + 6]);

                m.m_itemList.Add(item);
            }

            return m;
        }

        /// <summary> 增加节点 </summary>
        public void AddItem(Vector3 p, Vector3 t, float w)
        {
            Item item = Item.Create(p, t, w);
            m_itemList.Add(item);
            // Rebuilds every pair with the current closed flag; weights are not re-smoothed.
            Build(m_isClose);
        }

        /// <summary> 增加节点 </summary>
        public void AddItem(Item item)
        {
            m_itemList.Add(item);
            Build(m_isClose);
        }

        /// <summary> 清除 </summary>
        public void Clear()
        {
            m_itemList.Clear();
            // m_isClose is left as it was.
            m_pairList.Clear();
        }

        public bool Build(bool colse)
        {
            m_isClose = colse;
            int count = m_itemList.Count;

            // Returns before clearing, so any existing pairs are left untouched.
            if (count < 2)
            {
                return false;
            }

            Item prev = null;
            m_pairList.Clear();

            foreach (var it in m_itemList)
            {
                if (prev != null)
                {
                    // The Pair copies positions and weight-scaled tangents now; later weight
                    // changes need another Build.
                    m_pairList.Add(new Pair(prev, it));
                }

                prev = it;
            }

            if (m_isClose)
            {
                // With only 2 items this adds B→A beside A→B, giving section 2.
                m_pairList.Add(new Pair(m_itemList[count - 1], m_itemList[0]));
            }

            return true;
        }

        /// <summary> EZSpline * C=A-1BA-1B-1最优化模型
        /// http://www.essentialmath.com/downloads/Slides/Micaela.html </summary>
        public bool Smooth()
        {
            // Only item weights change here; callers must call Build afterwards.
            int count = m_itemList.Count;

            if (m_isClose)
            {
                if (count < 3)
                {
                    return false;
                }

                int j, i;
                float[] lambda = new float[count - 1];
                float[] mu = new float[count - 1];
                float[] beta = new float[count - 2];
                float[] d = new float[count];
                float[] u = new float[count];

                // Cyclic system: diagonal 4, off-diagonals are dot products of neighbouring
                // tangents, plus corner terms linking rows 0 and last; elimination keeps pivots in
                // d, upper multipliers in beta, last-column fill in mu and last-row fill in
                // lambda.
                d[0] = 4.0f;
                beta[0] = Vector3.Dot(m_itemList[0].tangent, m_itemList[1].tangent) / d[0];
                lambda[0] = Vector3.Dot(m_itemList[count - 1].tangent, m_itemList[0].tangent);
                mu[0] = lambda[0] / d[0];

                for (j = 1; j < count - 2; j++)
                {
                    d[j] = 4 - Vector3.Dot(m_itemList[j - 1].tangent, m_itemList[j].tangent) * beta[j - 1];
                    beta[j] = Vector3.Dot(m_itemList[j + 1].tangent, m_itemList[j].tangent) / d[j];

                    lambda[j] = -1 * lambda[j - 1] * beta[j - 1];
                    mu[j] = -1 * mu[j - 1] * Vector3.Dot(m_itemList[j - 1].tangent, m_itemList[j].tangent) / d[j];
                }

                // Second-to-last row: its regular neighbour term merges with the accumulated
                // last-row fill.
                d[j] = 4f - lambda[j - 1] * beta[j - 1];
                lambda[j] = Vector3.Dot(m_itemList[j + 1].tangent, m_itemList[j].tangent) - lambda[j - 1] * beta[j - 1];
                mu[j] = (Vector3.Dot(m_itemList[j + 1].tangent, m_itemList[j].tangent) - Vector3.Dot(m_itemList[j - 1].tangent, m_itemList[j].tangent) * mu[j - 1]) / d[j];
                // Last pivot starts at 4 and loses every fill product lambda[i]*mu[i].
                d[j + 1] = 4.0f;

                for (i = 0; i < count - 1; i++)
                {
                    d[j + 1] -= lambda[i] * mu[i];
                }

                // Right-hand side is 3·t_j·(p_{j+1} − p_{j−1}); row 0 wraps to the last point, and
                // each row is forward-substituted into u.
                u[0] = 3 * Vector3.Dot(m_itemList[0].tangent, m_itemList[1].point - m_itemList[count - 1].point) / d[0];

                for (j = 1; j < count - 1; j++)
                {
                    u[j] = (3 * Vector3.Dot(m_itemList[j].tangent, m_itemList[j + 1].point - m_itemList[j - 1].point) - Vector3.Dot(m_itemList[j - 1].tangent, m_itemList[j].tangent) * u[j - 1]) / d[j];
                }

                // Last row wraps to point 0, then subtracts the fill contributions before dividing
                // by its pivot.
                u[j] = 3 * Vector3.Dot(m_itemList[j].tangent, m_itemList[0].point - m_itemList[j - 1].point);

                for (i = 0; i < count - 1; i++)
                {
                    u[j] -= lambda[i] * u[i];
                }

                u[j] /= d[j];
                // Back substitution: the last weight first, then each earlier one uses the next
                // weight and, through mu, the last weight.
                m_itemList[count - 1].weight = u[count - 1];
                m_itemList[count - 2].weight = u[count - 2] - mu[count - 2] * m_itemList[count - 1].weight;

                for (j = count - 3; j >= 0; j--)
                {
                    m_itemList[j].weight = u[j] - beta[j] * m_itemList[j + 1].weight - mu[j] * m_itemList[count - 1].weight;
                }
            }
            else
            {
                // Open systems need only two items.
                if (count < 2)
                {
                    return false;
                }

                int i;
                float[] beta = new float[count];
                float[] lambda = new float[count];
                float[] d = new float[count];

                // Open system solved by tridiagonal elimination: end rows have diagonal 2, inner
                // rows 4, off-diagonals are dot products of neighbouring tangents; d holds pivots,
                // beta multipliers, lambda the reduced right-hand side.
                d[0] = 2;
                beta[0] = Vector3.Dot(m_itemList[0].tangent, m_itemList[1].tangent) / d[0];
                lambda[0] = 3 * Vector3.Dot(m_itemList[0].tangent, m_itemList[1].point - m_itemList[0].point) / d[0];

                for (i = 1; i < count - 1; i++)
                {
                    beta[i] = Vector3.Dot(m_itemList[i - 1].tangent, m_itemList[i].tangent) / d[i - 1];
                    d[i] = 4 - Vector3.Dot(m_itemList[i - 1].tangent, m_itemList[i].tangent) * beta[i];
                    lambda[i] = (3 * Vector3.Dot(m_itemList[i].tangent, m_itemList[i + 1].point - m_itemList[i - 1].point)
                        - Vector3.Dot(m_itemList[i - 1].tangent, m_itemList[i].tangent) * lambda[i - 1]) / d[i];
                }

                beta[i] = Vector3.Dot(m_itemList[i - 1].tangent, m_itemList[i].tangent) / d[i - 1];
                d[i] = 2 - Vector3.Dot(m_itemList[i - 1].tangent, m_itemList[i].tangent) * beta[i];
                // The end row has no next point, so its right side uses p_last − p_{last−1}.
                lambda[i] = (3 * Vector3.Dot(m_itemList[i].tangent, m_itemList[i].point - m_itemList[i - 1].point)
                    - Vector3.Dot(m_itemList[i - 1].tangent, m_itemList[i].tangent) * lambda[i - 1]) / d[i];

                // Example: points (0,0,0),(3,0,0), both tangents +x: lambda[0]=4.5, beta[1]=0.5,
                // d[1]=1.5, lambda[1]=3, so both weights become 3 and the curve is a straight line
                // at constant speed 3.
                m_itemList[count - 1].weight = lambda[count - 1];

                for (i = count - 2; i >= 0; i--)
                {
                    // beta[i+1] is row i's upper entry divided by d[i], computed while eliminating
                    // row i+1.
                    m_itemList[i].weight = lambda[i] - beta[i + 1] * m_itemList[i + 1].weight;
                }
            }

            return true;
        }

        /// <summary> 取得相应控制点下标的值 </summary>
        public Item GetValue(float U)
        {
            // 根据下标得到控制点
            int n = section;
            // Example with 3 pairs: U=1.25 picks pair 1 at local 0.25.
            int i = (int)U;

            if (n == 0 || i > n) return null;
            // U at or just past the end (e.g. 3 or 3.7 with 3 pairs) maps to the end of the last
            // pair.
            if (i == n)
            {
                i--;
                U = 1;
            }
            else
            {
                U -= i;
            }

            Pair pair = m_pairList[i];

            return pair.GetValue(U);
        }

        /// <summary> 按长度简易转换到世界坐标系 </summary>
        public List<Vector3> ToPath(int details)
        {
            // Keeps only the positions of the sampled items.
            List<Item> ps = GetPath(details);
            List<Vector3> tmp = new List<Vector3>();

            foreach (var p in ps)
            {
                tmp.Add(p.point);
            }

            return tmp;
        }

        /// <summary> 按长度简易转换例子 </summary>
        public List<Item> GetPath(int details)
        {
            List<Item> result = new List<Item>();
            // Sampling is uniform in the parameter, not in length.
            float u = 1.0f / details;
            int count = section;

            for (int i = 0; i < count; i++)
            {
                Pair pair = m_pairList[i];

                for (int j = 0; j < details; j++)
                {
                    // Each pair contributes details samples starting at local 0, leaving out its
                    // own end, which is the next pair's start.
                    result.Add(pair.GetValue(j * u));
                }
            }

            if (count > 0)
            {
                // Adds the final endpoint, so the result holds section*details+1 items, e.g. 2
                // pairs and details 4 give 9.
                result.Add(m_pairList[count - 1].GetValue(1));
            }

            return result;
        }

        /// <summary> 获取u1, u2之间的弧长 </summary>
        public float GetLegth(float fromU, float toU)
        {
            int count = section;
            // toU is clamped to at least fromU, so a reversed range yields 0 rather than a
            // negative length.
            fromU = Mathf.Clamp(fromU, 0, count);
            toU = Mathf.Clamp(toU, fromU, count);
            float ret = 0;

            int beginIndex = Mathf.FloorToInt(fromU);
            int endIndex = Mathf.CeilToInt(toU);

            // Example: fromU 0.5, toU 2.25 integrates pair 0 over [0.5,1], pair 1 over [0,1], pair
            // 2 over [0,0.25].
            for (int i = beginIndex; i < endIndex; i++)
            {
                float min = i == beginIndex ? (fromU - i) : 0;
                float max = i == endIndex - 1 ? (toU - i) : 1;

                ret += Helper.RomBerg(min, max, 0.0001F, IntegralByCurve, m_pairList[i]);
            }

            return ret;
        }

        /// <summary> 从from位置向目标方向取得目标点 </summary>
        public float GetTargetU(float fromU, float offset, float precision = 0.00001f, float arcPrecision = 0.00001f)
        {
            int count = section;
            int fromIndex = Mathf.FloorToInt(fromU);
            int i = fromIndex;
            float toU;

            if (offset > 0)
            {
                float arc = offset;

                // Moving forward, subtract each pair's remaining length; offset keeps the length
                // still to go at the start of the pair where the target lies.
                for (; i < count; i++)
                {
                    arc -= Helper.RomBerg(i == fromIndex ? (fromU - i) : 0, 1, precision, IntegralByCurve, m_pairList[i]);

                    if (arc <= 0)
                    {
                        break;
                    }

                    offset = arc;
                }

                // Running out of pairs clamps the target to the curve's end.
                if (i == count)
                {
                    toU = count;
                }
                else
                {
                    // ArctoU is given that pair's start parameter and the leftover length; adding
                    // i shifts its local result back to the global range.
                    toU = Helper.ArctoU(i == fromIndex ? (fromU - i) : 0, 1, offset, IntegralByCurve, precision, arcPrecision, m_pairList[i]) + i;
                }
            }
            else
            {
                float arc = offset;
                // Moving backward, a start at or past the end starts from the last pair.
                for (i = Mathf.Min(i, count - 1); i >= 0; i--)
                {
                    // Adds the length from the pair's start up to fromU (or the whole pair); once
                    // arc is non-negative, the target lies arc units past that pair's start.
                    arc += Helper.RomBerg(0, i == fromIndex ? (fromU - i) : 1, precision, IntegralByCurve, m_pairList[i]);

                    if (arc >= 0)
                    {
                        break;
                    }

                    offset = arc;
                }

                // Walking past the beginning clamps the target to 0.
                toU = i < 0 ? 0 : Helper.ArctoU(0, 1, arc, IntegralByCurve, precision, arcPrecision, m_pairList[i]) + i;
            }

            return toU;
        }

        /// <summary> 准心点 </summary>
        public class Item
        {
            /// <summary> 位置 </summary>
            public Vector3 point;

            /// <summary> 切线 </summary>
            public Vector3 tangent;

            /// <summary> 权重  </summary>
            public float weight;

            //私有构造函数
            private Item() { }

            /// <summary> 创建 </summary>
            public static Item Create(float px, float py, float pz, float tx, float ty, float tz, float w)
            {
                return Create(new Vector3(px, py, pz), new Vector3(tx, ty, tz), w);
            }

            /// <summary> 创建 </summary>
            public static Item Create(Vector3 p, Vector3 t, float w)
            {
                Item i = new Item();
                i.point = p;
                // Tangent is stored as a unit vector; its scale lives in weight, and a zero vector
                // stays zero under Unity's normalized.
                i.tangent = t.normalized;
                i.weight = w;

                return i;
            }
        }

        /// <summary> 两个准心点构成的对象 </summary>
        public class Pair
        {
            /// <summary> t=0时原点 </summary>
            public Vector3 P;

            /// <summary> t=0时切向量 </summary>
            public Vector3 T1;

            /// <summary> t=1时切向量 </summary>
            public Vector3 T2;

            /// <summary> 公式输出参数 </summary>
            public Vector3 A;

            /// <summary> 公式输出参数 </summary>
            public Vector3 B;

            /// <summary> 公式输出参数 </summary>
            public Vector3 C;

            /// <summary> 起点 </summary>
            public Vector3 D;

            //私有构造函数
            private Pair() { }

            /// <summary> 构造函数 </summary>
            public Pair(Item from, Item to)
            {
                // P is the chord from start to end point.
                P = to.point - from.point;
                T1 = from.tangent * from.weight;
                T2 = to.tangent * to.weight;

                // Power-form coefficients chosen so curve(0)=from.point,
                // curve(1)=D+A+B+C=to.point, derivative T1 at 0 and 3A+2B+C=T2 at 1.
                A = -2 * P + T1 + T2;
                B = 3 * P - 2 * T1 - T2;
                C = T1;
                D = from.point;
            }

            public Item GetValue(float U)
            {
                float U2 = U * U;
                float U3 = U2 * U;
                Vector3 ret = A * U3 + B * U2 + C * U + D;
                // Derivative of the cubic; its direction becomes the tangent and its magnitude the
                // weight, i.e. speed.
                Vector3 deriv = 3 * A * U2 + 2 * B * U + C;

                return Item.Create(ret, deriv, deriv.magnitude);
            }
        }
    }
}
