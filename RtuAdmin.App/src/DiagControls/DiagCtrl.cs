/*
 * The control is a base for per-slot diagnostics views, holding cached IO point values for one
 * module. SendIOValuesProc handles an IO-values reply: SendIOValuesStart drops packets meant for
 * other slots and posts a comm-state update to the UI thread. Replies that succeeded then copy
 * values into the caches under a lock. Finally, SendIOValuesProc clears the waiting flag. The
 * MakeParData methods turn values into list rows labelled by channel.
 */
namespace RtuAdmin.App.DiagControls
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Windows.Forms;
    using Framework;
    using Framework.ModelLayer;
    using Modules;
    using global::Zalnemex.Protocols.Kf.Kingfisher;
    using global::Zalnemex.Protocols.Kf.KFPackets;

    #endregion

    /// <summary>
    /// A user control to display all the diagnostics.
    /// </summary>
    public class DiagCtrl : UserControl
    {
        /// <summary>
        /// This is the signature used to marshal SendIOValuesRefresh onto the UI thread through
        /// BeginInvoke.
        /// </summary>
        protected delegate void ReqIOValuesDelegate(KFReqIOValuesEventArgs e);

        protected KfInitialiser _KFInit;
        /// <summary>
        /// Index 0 is the card's first point, CardStartIndex. This class never allocates this list
        /// or _ioPointsTemp. Both must already cover every index a reply can reach.
        /// </summary>
        protected List<IOPoint> _ioPoints;
        /// <summary>
        /// Entries whose ValueChanged is set are not overwritten by incoming values.
        /// </summary>
        protected List<IOValueTemp> _ioPointsTemp;
        protected ModulePoints _modPointTypes;
        protected Module _module;
        protected int _slotNumber;
        protected bool _waitingForMessage;
        /// <summary>
        /// The keys are digital values: 0 shows "OFF", 1 shows "ON" and -1 shows blank.
        /// </summary>
        protected Dictionary<int, string> _onOffDict = new Dictionary<int, string>();

        public DiagCtrl()
        {
            _onOffDict.Add(0, "OFF");
            _onOffDict.Add(1, "ON");
            _onOffDict.Add(-1, "");
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so it fills the same on/off
        /// map itself.
        /// </summary>
        public DiagCtrl(KfInitialiser kfInit, int slotNumber, ModulePoints modPointTypes, Module mod)
        {
            //gui
            _KFInit = kfInit;
            _slotNumber = slotNumber;
            //enum mapping
            _modPointTypes = modPointTypes;
            _module = mod;
            //digital io's
            _onOffDict.Add(0, "OFF");
            _onOffDict.Add(1, "ON");
            _onOffDict.Add(-1, "");

            _module = mod;
        }

        public int SlotNumber => _slotNumber;

        /// <summary>
        /// i is the channel index, and values is read from index 0. With start 8 and num 4,
        /// channels 8 to 11 take values[0..3] and the labels "Channel 9" to "Channel 12". values
        /// needs at least num entries.
        /// </summary>
        public List<ListParData> MakeParData_DI(int start, int num, List<int> values)
        {
            var datas = new List<ListParData>();
            for (int i = start; i < (num + start); i++)
            {
                string strDescription = GetIoPointLabel(i);
                datas.Add(new ListParData(i, ListParType.LabelImageText, strDescription, values[i - start], _onOffDict));
            }
            return datas;
        }

        /// <summary>
        /// This works the same as MakeParData_DI, but it builds ButtonImageText rows.
        /// </summary>
        public List<ListParData> MakeParData_DO(int start, int num, List<int> values)
        {
            var datas = new List<ListParData>();
            for (int i = start; i < (num + start); i++)
            {
                string strDescription = GetIoPointLabel(i);
                datas.Add(new ListParData(i, ListParType.ButtonImageText, strDescription, values[i - start], _onOffDict));
            }
            return datas;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Name = "DiagCtrl";
            this.ResumeLayout(false);
        }

        protected string GetIoPointLabel(int chanNum)
        {
            // Labels are one-based, so channel 0 shows as "Channel 1".
            string s = "Channel " + (chanNum + 1);
            return s;
        }

        /// <summary>
        /// Evaluates if the rx'd packet is expected from this dialog.
        /// </summary>
        protected bool IsMyPacket(KFReqIOValuesEventArgs ex)
        {
            bool myPacket = false;
            if (ex != null)
            {
                // The slot number is flattened to slot + rack × 16. For rack 2, slot 3 this gives
                // 35, and it must equal _slotNumber. A null argument gives false.
                int recvdSlot = ex.Slot + (ex.Rack * 16);
                myPacket = recvdSlot == _slotNumber;
            }
            return myPacket;
        }

        protected virtual void SendIOValuesProc(object obj, KFReqIOValuesEventArgs ex)
        {
            if (!SendIOValuesStart(ex))
            {
                return;
            }

            // Values are stored only when both the transport and the protocol report OK.
            if (ex.CommResult == RxResult.OK && (ex.KFProtocolResult == KFResult.OK))
            {
                int first = ex.StartIndex;
                int number = ex.NumberOfPoints;
                lock (this)
                {
                    for (int i = 0; i < number; i++)
                    {
                        // The position is made relative to the card. With StartIndex 40,
                        // CardStartIndex 32 and i = 0, cur is 8.
                        int cur = ((first + i) - _modPointTypes.CardStartIndex);
                        _ioPoints[cur] = ex.IOPoints[i];
                        // A fresh temp value replaces the old one only when none exists or the
                        // user has not changed it, so pending edits survive refreshes.
                        if (_ioPointsTemp[cur] == null || !_ioPointsTemp[cur].ValueChanged)
                        {
                            _ioPointsTemp[cur] = new IOValueTemp(ex.IOPoints[i].Value, false);
                        }
                    }
                }
            }
            // The flag is cleared whether or not the reply succeeded, so a failed reply also ends
            // the wait.
            _waitingForMessage = false;
        }

        protected virtual void SendIOValuesRefresh(KFReqIOValuesEventArgs ex)
        {
            // This runs on the UI thread. Any failure of the transport or the protocol sets the
            // root form to Error.
            if (ex.CommResult == RxResult.OK && (ex.KFProtocolResult == KFResult.OK))
            {
                ToolboxApplication.RootForm.RtuCommState = CommState.Connected;
                return;
            }
            ToolboxApplication.RootForm.RtuCommState = CommState.Error;
        }

        protected bool SendIOValuesStart(KFReqIOValuesEventArgs ex)
        {
            if (!IsMyPacket(ex))
            {
                return false;
            }

            var refreshLcd = new ReqIOValuesDelegate(SendIOValuesRefresh);
            if (IsHandleCreated)
            {
                // BeginInvoke throws if no handle exists, so controls that have not been shown yet
                // skip the refresh.
                BeginInvoke(refreshLcd, new object[] { ex });
            }

            return true;
        }
    }
}
