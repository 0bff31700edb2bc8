/*
 * Internal check on a workflow's rules that reports pass or fail.
 */
namespace IxvoRio.NWorkflow
{
    internal interface IValidationRule
    {
        bool Validate<TResult>(WorkflowRules<TResult> rules);
    }
}
