/*
 * Listens for workflow reports, keeping every one in arrival order, and exposes the messages of
 * failed reports as Errors; Cancel forwards to the wrapped proxy's activity instance. The report
 * list only grows, so Errors covers every failure reported over the model's lifetime.
 */
using System.Collections.Generic;
using IxvoRio.NWorkflow;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework.Presenters;
using RtuAdmin.App.Framework.Workflows.Activities;

namespace RtuAdmin.App.Framework.Models
{
  public class TransactionModel<T> : ITransactionModel, IWorkflowReportListener where T : IWorkflowRules<WorkflowResult>
  {
    private readonly List<WorkflowReport> _reports = new List<WorkflowReport>();
    private readonly ILogger _logger;
    private readonly IProxy<T> _transactionActivity;

    public TransactionModel(TransactionInfo downloadInfo, IProxy<T> transactionActivity, ILogger logger)
    {
      DownloadInfo = downloadInfo;
      _logger = logger.GetChild("Model");
      _transactionActivity = transactionActivity;
    }

    public void Cancel()
    {
      _logger.Debug("Cancelling");
      _transactionActivity.Instance.Cancel();
    }

    public TransactionInfo DownloadInfo { get; private set; }

    public string[] Errors
    {
      // Rebuilt on each read: reports Success, Failure "a", Failure "b" give ["a", "b"].
      get
      {
        var errors = new List<string>();
        foreach (var report in _reports)
        {
          if (report.Outcome == Outcome.Failure)
          {
            errors.Add(report.Message);
          }
        }
        return errors.ToArray();
      }
    }

    void IWorkflowReportListener.Report(WorkflowReport report)
    {
      _reports.Add(report);
    }
  }

  /// <summary>
  /// Plain carrier for one report's message and outcome.
  /// </summary>
  public class WorkflowReport
  {
    public string Message { get; set; }
    public Outcome Outcome { get; set; }
  }
}
