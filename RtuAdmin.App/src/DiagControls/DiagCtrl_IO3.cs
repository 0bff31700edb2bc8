/*
 * Builds a diagnostics panel for a module with four digital inputs, four digital outputs, four
 * analogue inputs and one analogue output, and keeps it in step with the device over the KF
 * protocol. Two timers drive it. commTimer either sends one pending output change or asks for
 * fresh IO values. screenTimer copies the latest received points into the display lists and pushes
 * them to the controls. Clicking a digital output or editing the analogue output only marks
 * entries in _ioPointsTemp as changed, and commTimer sends them later; the shared point lists are
 * touched under lock(this).
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnemex.Protocols.Kf.KFPackets;
using Zalnemex.Protocols.Kf.Kingfisher;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;

namespace RtuAdmin.App.DiagControls
{
	public partial class DiagCtrl_IO3 : DiagCtrl
	{
		#region Fields

		/// <summary>
		/// Display buffers: five chart entries in chart order (AI1 to AI4, then AO1) and four
		/// states for each digital list. screenTimer overwrites them and hands them to the
		/// controls.
		/// </summary>
		private List<double> AI_AO_values;
		private List<int> DI_values;
		private List<int> DO_values;

		#endregion

		#region Construction

		public DiagCtrl_IO3(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, Module mod)
			: base(kfInit, slotNumber, modPointTypes, mod)
		{
			InitializeComponent();

			CustomInitialize();
		}

		#endregion

		#region Private

		private void CustomInitialize()
		{
			DI_values = new List<int>();
			DO_values = new List<int>();
			// -1 seeds each digital channel before anything has been read. screenTimer replaces it
			// only once a point converts to an integer.
			for (var i = 0; i < 4; ++i)
			{
				DI_values.Add(-1);
				DO_values.Add(-1);
			}
			AI_AO_values = new List<double>();
			AI_AO_values.Add(0.0);
			AI_AO_values.Add(0.0);
			AI_AO_values.Add(0.0);
			AI_AO_values.Add(0.0);
			AI_AO_values.Add(0.0);

			var parData = MakeParData_DI(0, 4, DI_values);
			parListDI.SetParConfig(parData);

			var parData2 = MakeParData_DO(0, 4, DO_values);
			parListDO.SetParConfig(parData2);
			parListDO.ListParValueChanged += parListDO_ListParValueChanged;

			// Each chart entry gets a 0 to 100 % range with a 4.0 to 20.0 mA pair. AO1 is the only
			// entry passing true for the flag the inputs pass false, and edits on the chart reach
			// paramChart1_ChartParValueChanged.
			var chartSettings = new List<ChartSettings>();
			chartSettings.Add(new ChartSettings("AI1", "%", 
                                                AI_AO_values[0], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4.0, 20.0, "mA"));
			chartSettings.Add(new ChartSettings("AI2", "%", 
                                                AI_AO_values[1], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4.0, 20.0, "mA"));
			chartSettings.Add(new ChartSettings("AI3", "%", 
                                                AI_AO_values[2], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4.0, 20.0, "mA"));
			chartSettings.Add(new ChartSettings("AI4", "%", 
                                                AI_AO_values[3], 0, 100, ParAlgorithm.CalcPercentage, false, 0, 4.0, 20.0, "mA"));
			chartSettings.Add(new ChartSettings("AO1", "%",
                                                AI_AO_values[4], 0, 100, ParAlgorithm.CalcPercentage, true, 0, 4.0, 20.0, "mA"));

			paramChart1.SetParConfig(chartSettings, false, false);
			paramChart1.ChartParValueChanged += paramChart1_ChartParValueChanged;

            // Binary scaling items come first and analogue items follow them in the list handed to
            // the chart.
            if (_module != null)
            {
                var items = _module.GetIoScalingItems(IoType.Binary);
                var items2 = _module.GetIoScalingItems(IoType.Analogue);
                items.AddRange(items2);
                paramChart1.Scaling = items; 
            }

            // Creates 32 null slots so every DiIdx, DoIdx, AiIdx and AoIdx offset the handlers use
            // can be indexed directly; an offset plus channel of 32 or more would throw.
            _ioPoints = new List<IOPoint>(32);
			_ioPointsTemp = new List<IOValueTemp>(32);
			for (var i = 0; i < 32; ++i)
			{
				_ioPoints.Add(null);
				_ioPointsTemp.Add(null);
			}

			// If the protocol is not initialised, the timers never start and the panel keeps
			// showing its seed values.
			if (_KFInit.KFInitialized)
			{
				_KFInit.KFProt.KFReqIOValuesResponse += SendIOValuesProc;
				commTimer.Start();
				screenTimer.Start();
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Each tick does one step of the exchange. It sends the lowest digital output with a
		/// pending change, or else the lowest analogue output, or else requests all
		/// AiNum+AoNum+DiNum+DoNum points from CardStartIndex. Stopping on entry and restarting on
		/// exit makes the interval count from the end of the handler.
		/// </summary>
		private void commTimer_Tick(object sender, EventArgs e)
		{
			commTimer.Stop();
			// While _waitingForMessage is set, the tick sends nothing and only rearms.
			if (_KFInit.KFInitialized && !_waitingForMessage)
			{
				var messageSent = false;

				lock (this)
				{
					for (var i = 0; i < _modPointTypes.DoNum; ++i)
					{
						if (_ioPointsTemp[_modPointTypes.DoIdx + i] != null && _ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged) // only sends changes)
						{
							var ioPt = new IOPoint();
							ioPt.Value = _ioPointsTemp[_modPointTypes.DoIdx + i].Value;
							ioPt.sec = 0;
							ioPt.msec = 0;
							ioPt.flags = 0;
							ioPt.type = 19;

							var ioPoints = new List<IOPoint>();
							ioPoints.Add(ioPt);

							// The slot is split by 16 into two numbers, so slot 35 goes out as 2
							// and 3. If the send fails, the change flag stays set and the same
							// point is retried on a later tick.
							if (!_KFInit.KFProt.SendIOValues(_slotNumber/16, _slotNumber%16,
							                                 _modPointTypes.CardStartIndex + _modPointTypes.DoIdx + i, 1, ioPoints))
							{
								break;
							}

							_ioPointsTemp[_modPointTypes.DoIdx + i].ValueChanged = false;
							messageSent = true;
							// Only one write is made per tick; any other pending outputs wait for
							// later ticks.
							break;
						}
					}

					// This branch is also reached when a digital send failed, so an analogue
					// change can still go out on the same tick.
					if (!messageSent)
					{
						for (var i = 0; i < _modPointTypes.AoNum; ++i)
						{
							if (_ioPointsTemp[_modPointTypes.AoIdx + i] != null && _ioPointsTemp[_modPointTypes.AoIdx + i].ValueChanged) // only sends changes)
							{
								var ioPt = new IOPoint();
								ioPt.Value = _ioPointsTemp[_modPointTypes.AoIdx + i].Value;
								ioPt.sec = 0;
								ioPt.msec = 0;
								ioPt.flags = 0;
								ioPt.type = 1;

								var ioPoints = new List<IOPoint>();
								ioPoints.Add(ioPt);

								if (!_KFInit.KFProt.SendIOValues(_slotNumber/16, _slotNumber%16,
								                                 _modPointTypes.CardStartIndex + _modPointTypes.AoIdx + i, 1, ioPoints))
								{
									break;
								}

								_ioPointsTemp[_modPointTypes.AoIdx + i].ValueChanged = false;
								messageSent = true;
								break;
							}
						}
					}
				}

				// A read is requested only on ticks with no successful write. Its return value
				// decides whether the following ticks hold off.
				if (!messageSent)
				{
					_waitingForMessage = _KFInit.KFProt.RegIOValues(_slotNumber/16, _slotNumber%16, _modPointTypes.CardStartIndex,
					                                                _modPointTypes.AiNum + _modPointTypes.AoNum + _modPointTypes.DiNum + _modPointTypes.DoNum);
				}
			}
			commTimer.Start();
		}

		/// <summary>
		/// Each press flips the pending value rather than setting it: a stored 0 converts to false
		/// and becomes true. A null slot ignores the press.
		/// </summary>
		private void parListDO_ListParValueChanged(object sender, ListParEventArgs e)
		{
			var parNum = e.ParNumber + 0;
			lock (this)
			{
				if (_ioPointsTemp[_modPointTypes.DoIdx + parNum] != null)
				{
					_ioPointsTemp[_modPointTypes.DoIdx + parNum].Value = !Convert.ToBoolean(_ioPointsTemp[_modPointTypes.DoIdx + parNum].Value);
					_ioPointsTemp[_modPointTypes.DoIdx + parNum].ValueChanged = true;
				}
			}
		}

		/// <summary>
		/// Chart numbers count the analogue inputs first, so subtracting AiNum maps the chart's AO1
		/// (number 4) to output channel 0 when AiNum is 4. A change is marked only when it differs
		/// from the pending value converted to an integer.
		/// </summary>
		private void paramChart1_ChartParValueChanged(object sender, ChartParEventArgs e)
		{
			var channel = e.ParNumber - _modPointTypes.AiNum;
			var value = e.ParValue;
			lock (this)
			{
				if (_ioPointsTemp[_modPointTypes.AoIdx + channel] != null && Convert.ToInt32(_ioPointsTemp[_modPointTypes.AoIdx + channel].Value) != value)
				{
					_ioPointsTemp[_modPointTypes.AoIdx + channel].Value = value;
					_ioPointsTemp[_modPointTypes.AoIdx + channel].ValueChanged = true;
				}
			}
		}

		/// <summary>
		/// Copies received points into the display lists under the lock, then updates the controls
		/// after releasing it. A point that is null or fails GetInt32Value leaves the previous
		/// value in place.
		/// </summary>
		private void screenTimer_Tick(object sender, EventArgs e)
		{
			screenTimer.Stop();
			lock (this)
			{
				int temp;

				for (var i = 0; i < DI_values.Count; ++i)
				{
					if (_ioPoints[_modPointTypes.DiIdx + i] != null && _ioPoints[_modPointTypes.DiIdx + i].GetInt32Value(out temp))
					{
						DI_values[i] = temp;
					}
				}
				for (var i = 0; i < DO_values.Count; ++i)
				{
					if (_ioPoints[_modPointTypes.DoIdx + i] != null && _ioPoints[_modPointTypes.DoIdx + i].GetInt32Value(out temp))
					{
						DO_values[i] = temp;
					}
				}
				// All five chart entries are read from consecutive points starting at AiIdx.
				for (var i = 0; i < AI_AO_values.Count; ++i)
				{
					if (_ioPoints[_modPointTypes.AiIdx + i] != null && _ioPoints[_modPointTypes.AiIdx + i].GetInt32Value(out temp))
					{
						AI_AO_values[i] = temp;
					}
				}
			}
			parListDI.SetParValues(DI_values);
			parListDO.SetParValues(DO_values);
			paramChart1.SetValues(AI_AO_values);

			// The timer is rearmed only after the controls are updated, so the 200 ms interval
			// runs between refreshes.
			screenTimer.Start();
		}

		#endregion
	}
}
