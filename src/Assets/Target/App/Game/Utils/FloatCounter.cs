/*
 * Adds the running count, sum, average, maximum and minimum of float samples to the base's latest
 * value and elapsed time, and Snapshot copies every field into a new counter.
 */
using UnityEngine;

namespace Assets.Target.App.Game.Utils
{
	public class FloatCounter : AbsStatistic<float>
	{
		public float Max { get; protected set; }

		public float Min { get; protected set; }

		public float Avg { get; protected set; }

		public float Sum { get; protected set; }

		public int Count { get; protected set; }

		public override void Input (float val)
		{
			base.Input (val);
			Count++;
			Sum += val;
			// The average is recomputed from Sum and Count on each input; Count is at least 1
			// here, so the division is never by zero.
			Avg = Sum / Count;
			Max = Mathf.Max (val, Max);
			Min = Mathf.Min (val, Min);
		}

		public override void Reset ()
		{
			base.Reset ();
			Max = 0;
			// Min starts high so the first sample below 999999 replaces it; a counter that is
			// never Reset starts Min at 0 instead.
			Min = 999999;
			Sum = 0;
			Avg = 0;
			Count = 0;
		}

		public override void Update (float deltaTime)
		{
			base.Update (deltaTime);
		}

		public FloatCounter Snapshot ()
		{
			return new FloatCounter () {
				Min = this.Min,
				Max = this.Max,
				Sum = this.Sum,
				Time = this.Time,
				Current = this.Current,
				Count = this.Count,
				Avg = this.Avg,
			};
		}
	}
}
