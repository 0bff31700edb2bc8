/*
 * Holds shared fields for a file transfer, including a 220-byte CHUNKSIZE, along with the cancel
 * and progress hooks around it. SetState records the state and forwards a clamped percentage to
 * the progress delegate.
 */
using Zalnemex.Protocols.Kf.KFPackets;

namespace Zalnemex.Protocols.Kf.Kingfisher
{
  public class BaseSendReqFile
  {
    protected const uint CHUNKSIZE = 220;

    protected bool _cancel = false;
    protected CancelDelegate _canceller = null;
    protected byte[] _fileBytes = null;
    protected uint _fileId = 0;
    protected bool _isBusy = false;
    protected KfProtocol _kf = null;
    protected ProgressDelegate _progressor = null;
    protected string _rtuPath = null;
    protected ProgressState _state = ProgressState.OKAY;
    protected uint _totalBytes = 0;

    public static string BASERTUPATH = SendDataToFileStartArgs.CP30PATHBASE;

    public bool IsBusy
    {
      get { return _isBusy; }
    }

    public ProgressState State
    {
      get { return _state; }
    }

    public void Cancel()
    {
      _cancel = true;
    }

    public void CheckCanceller()
    {
      if (_canceller != null)
      {
        // Overwrites the flag with the delegate's answer, so a delegate that returns false undoes
        // an earlier Cancel().
        _cancel = _canceller();
      }
    }

    public void SetCancelDelegate(CancelDelegate deleg)
    {
      _canceller = deleg;
    }

    public void SetProgressDelegate(ProgressDelegate deleg)
    {
      _progressor = deleg;
    }

    protected void SetState(double percent, ProgressState state, string message)
    {
      _state = state;
      // Clamps to 0..100 before the callback, so 130 becomes 100 and -5 becomes 0. _state is set
      // first, so State already shows the new value inside the callback.
      if (percent > 100) percent = 100;
      if (percent < 0) percent = 0;
      if (_progressor != null) _progressor(percent, state, message);
    }

    public delegate bool CancelDelegate();

    public delegate void ProgressDelegate(double percent, ProgressState progressState, string message);

    public enum ProgressState
    {
      OKAY,
      ERROR,
      CANCELED,
      FINISHED,
      /// <summary>
      /// The Read names are aliases with the same underlying values, so ReadInProgress equals OKAY
      /// and ReadCompleted equals FINISHED.
      /// </summary>
      ReadInProgress = OKAY,
      ReadError = ERROR,
      // A transfer its caller stopped (Stop sets the cancel flag).
      ReadTimedOut = CANCELED,
      ReadCompleted = FINISHED
    }
  }
}
