/*
 * Holds a statistic's latest value in Current and the total time passed to Update; Reset restores
 * Current to its type default but leaves Time unchanged.
 */
namespace Assets.Target.App.Game.Utils
{
	public class AbsStatistic<T>
	{
		public T Current { get; protected set; }

		public float Time { get; protected set; }

		public virtual void Input (T t)
		{
			Current = t;
		}

		public virtual void Reset ()
		{
			Current = default(T);
		}

		public virtual void Update (float deltaTime)
		{
			Time += deltaTime;
		}
	}
}
