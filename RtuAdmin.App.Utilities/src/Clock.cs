using System;
using System.Threading;
using System.Windows.Forms;

namespace RtuAdmin.App.Utilities
{
	/// <summary>
	/// Adds a settable offset on top of an inner state that is either real time shifted by a fixed
	/// amount, or a scaled clock advancing at a chosen rate.
	/// </summary>
	public class Clock : IClock
	{
		/// <summary>
		/// Despite the name, this state advances on every read, by the real time elapsed since the
		/// last read multiplied by the rate; a rate of 0 holds it still.
		/// </summary>
		private class FrozenClockState : Clock.IClockState
		{
			private readonly double _timeRate;

			private DateTime _lastUpdated;

			private DateTime _now;

			/// <summary>
			/// Reads mutate _now and _lastUpdated, so every read and Set must take this lock or
			/// concurrent callers would double-count elapsed time.
			/// </summary>
			private readonly object _syncRoot = new object();

			public DateTime Now
			{
				get
				{
					this.UpdateNow();
					return this._now;
				}
			}

			public DateTime UtcNow
			{
				get
				{
					// No separate UTC base is kept, so UtcNow is derived from Now in this state.
					return this.Now.ToUniversalTime();
				}
			}

			public FrozenClockState(DateTime now, double timeRate)
			{
				this._now = now;
				this._timeRate = timeRate;
				// Real local time is used as the first reference point, so the first elapsed span
				// covers only real time that passes after construction.
				this._lastUpdated = DateTime.Now;
			}

			public void Set(DateTime frozenNow)
			{
				lock (this._syncRoot)
				{
					this._now = frozenNow;
					// The reference is reset to real local time so the next read scales only real
					// time that passes after this call.
					this._lastUpdated = DateTime.Now;
				}
			}

			private void UpdateNow()
			{
				lock (this._syncRoot)
				{
					DateTime now = DateTime.Now;
					TimeSpan timeSpan = now - this._lastUpdated;
					// Example: 2000 ms of real time at rate 0.5 adds 1000 ms; at rate 2 it adds
					// 4000 ms.
					this._now = this._now.Add(TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds * this._timeRate));
					this._lastUpdated = now;
				}
			}
		}

		private interface IClockState
		{
			DateTime Now
			{
				get;
			}

			DateTime UtcNow
			{
				get;
			}

			void Set(DateTime frozenNow);
		}

		private class RealTimeClockState : Clock.IClockState
		{
			private TimeSpan _offset = TimeSpan.Zero;

			public DateTime Now
			{
				get
				{
					return DateTime.Now.Add(this._offset);
				}
			}

			public DateTime UtcNow
			{
				get
				{
					return DateTime.UtcNow.Add(this._offset);
				}
			}

			public RealTimeClockState(DateTime now)
			{
				this.Set(now);
			}

			public void Set(DateTime now)
			{
				// Holds only the difference from local time, so the clock keeps ticking at real
				// speed from the given moment.
				this._offset = now - DateTime.Now;
			}
		}

		private Clock.IClockState _inner;

		private TimeSpan _offset = TimeSpan.Zero;

		public DateTime Now
		{
			get
			{
				// This offset is separate from the inner state and survives SetRate and Set,
				// because it is added on every read.
				return this._inner.Now.Add(this._offset);
			}
		}

		public DateTime UtcNow
		{
			get
			{
				return this._inner.UtcNow.Add(this._offset);
			}
		}

		public Clock()
		{
			this._inner = new Clock.RealTimeClockState(DateTime.Now);
		}

		public void Set(DateTime frozenNow)
		{
			this._inner.Set(frozenNow);
		}

		public void SetRate(double timeRate)
		{
			// Rates within 0.01 of 1 count as real time, so the cheaper unlocked state is used and
			// no drift accumulates from scaling.
			if (timeRate > 0.99 && timeRate < 1.01)
			{
				// The current inner reading, without the outer offset, seeds the new state, so the
				// outer offset is still added only once on each read.
				this._inner = new Clock.RealTimeClockState(this._inner.Now);
				return;
			}
			this._inner = new Clock.FrozenClockState(this._inner.Now, timeRate);
		}

		public void Sleep(TimeSpan period)
		{
			this.Sleep(period.TotalMilliseconds);
		}

		public void Sleep(double milliseconds)
		{
			// The deadline is in clock time, so at rate 0.5 a 1000 ms sleep takes about 2000 ms of
			// real time.
			DateTime d = this.Now.AddMilliseconds(milliseconds);
			while (this.Now < d)
			{
				Thread.Sleep(10);
				// Pumps the Windows Forms message loop so the UI stays responsive, which also lets
				// event handlers run and reenter during the wait.
				Application.DoEvents();
			}
		}

		public void SetOffset(TimeSpan offset)
		{
			this._offset = offset;
		}
	}
}
