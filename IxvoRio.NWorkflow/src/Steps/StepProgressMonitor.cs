/*
 * Tracks one step's completion fraction and reports it. Setting Completed clamps the value to 0..1
 * and ignores changes of 1/10000 or less. An accepted value notifies the progress listener with
 * the step's name. Once the rise since the last trigger reaches the step's OnProgressPercentage,
 * the setter also runs the step's OnProgressAction. Weight and total come from the rules' progress
 * object, and AccumulatedCompleted combines them into the step's position within overall progress.
 */
using System;
using NLog;
using IxvoRio.NWorkflow.ProgressMonitoring;

namespace IxvoRio.NWorkflow.Steps
{
    public class StepProgressMonitor : IProgress, IActivityProgress
    {
        /// <summary>
        /// Changes of at most 0.0001 (0.01%) are dropped, which limits listener calls.
        /// </summary>
        private const double MinimumCompletedDelta = (double) 1/10000;
        private readonly IProgress _rulesProgress;
        private readonly IStep _step;
        private readonly IStepProgressListener _progressListener;
        private readonly Logger _logger;
        /// <summary>
        /// NaN means nothing has been reported yet, so the first set always notifies.
        /// </summary>
        private double _completed = Double.NaN;
        /// <summary>
        /// Starting at -2 means the first accepted value, which is at least 0, clears any
        /// OnProgressPercentage up to 2 and triggers the action.
        /// </summary>
        private double _lastProgressTrigger = -2;

        public StepProgressMonitor(IProgress rulesProgress, IStepProgressListener progressListener, IStep step, bool progressAvailable, Logger logger)
        {
            _rulesProgress = rulesProgress;
            _progressListener = progressListener;
            _step = step;
            _logger = logger;
            ProgressAvailable = progressAvailable;
        }

        public double Completed
        {
            get { return _completed; }
            set
            {
                // Out-of-range input is logged as a percentage and then clamped. For example, 1.3
                // is logged as 130% and stored as 1.
                if (value < 0 || value > 1)
                {
                    _logger.Error("Completed % is out of range {0}%.", value*100);
                    if (value > 1)
                    {
                        value = 1;
                    }
                    if (value < 0)
                    {
                        value = 0;
                    }
                }
                // Example: starting from 0.5, setting 0.50005 is ignored, while 0.5002 is stored
                // and reported.
                if (double.IsNaN(_completed) || Math.Abs(value - _completed) > MinimumCompletedDelta)
                {
                    _completed = value;
                    _progressListener.OnProgress(_step.Name, this);
                    // Example with OnProgressPercentage 0.25 and the last trigger at 0.5: setting
                    // 0.6 only notifies the listener, while 0.75 runs the action and becomes the
                    // new trigger point.
                    if (_completed - _lastProgressTrigger >= _step.OnProgressPercentage)
                    {
                        _lastProgressTrigger = _completed;
                        if (_step.OnProgressAction != null)
                        {
                            _step.OnProgressAction();
                        }
                    }
                }
            }
        }

        public double StartingWeight
        {
            get { return _rulesProgress.StartingWeight; }
            set { _rulesProgress.StartingWeight = value; }
        }

        public bool ProgressAvailable { get; private set; }

        public string Message
        {
            get { return _step.Name; }
            // The setter discards its value, so Message always reports the step name.
            set { }
        }

        public double AccumulatedCompleted
        {
            // Example: starting weight 2, Completed 0.5 and Total 4 give 4. Before any report,
            // Completed is NaN and so is the result.
            get { return StartingWeight + Completed*Total; }
        }

        public double Total
        {
            get { return _rulesProgress.Total; }
            set { _rulesProgress.Total = value; }
        }

        /// <summary>
        /// Records where this step starts and returns where the next one starts. For example,
        /// starting at 3 with Total 2 returns 5.
        /// </summary>
        public virtual double UpdateWeights(double startingWeight)
        {
            StartingWeight = startingWeight;
            return StartingWeight + Total;
        }

        public IProgress Inner { get; set; }
    }
}
