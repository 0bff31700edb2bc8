/*
 * Keeps a tree node's children in step with a repository of models, with one child node for each
 * model that is not flagged deleted. The constructor fills the children once and then registers
 * the node as a listener on the repository. Each change notification reruns the same
 * reconciliation through the dispatcher. Child nodes come from the supplied factory, and a child
 * whose model has left the repository or become deleted is closed before it is removed. The
 * context menu offers one add entry, which runs the supplied command.
 */
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using NLog;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.Security.RBAC;
using RtuAdmin.App.Utilities;
using ILogger = Zalnemex.Utilities.Logging.ILogger;

namespace RtuAdmin.App.ProjectTree
{
    public class ModelsNode<T, TModel> : TBTreeNode, IChangeListener<IRepository<TModel>>
        where T : TBTreeNode, IModelNode<TModel>
        where TModel : IEntity
    {
        private readonly ICommand _addCommand;
        private readonly string _contextMenuAddText;
        private readonly System.Func<TModel, T> _factory;
        private readonly IRepository<TModel> _repository;

        public ModelsNode(ToolboxProject project, IRepository<TModel> repository, ICommand addCommand, string text, string contextMenuAddText, System.Func<TModel, T> factory, NavTreeNodeType nodeType, IDispatcher dispatcher, IAccessControl accessControl, ICurrentContextService currentContextService, ILogger logger)
            : base(text, accessControl, currentContextService, dispatcher,  logger)
        {
            _repository = repository;
            _addCommand = addCommand;
            _contextMenuAddText = contextMenuAddText;
            _factory = factory;

            // The node sits at level 1 under the project, and the node type passed in tells
            // instances apart, such as the Users and Roles lists.
            Data = new TreeNodeData(nodeType, 1, text, project);

            ImageIndex = 17;
            // Children are filled before the listener is added, so the first fill runs directly on
            // the constructing thread and only later changes go through the dispatcher.
            UpdateChildNodes();

            _repository.AddListener(this);
        }

        public override void OnSelection()
        {
            // The repository itself, not a single model, is reported as the focused object.
            ContextService.OnFocusChanged(_repository);
            base.OnSelection();
        }

        public T Find(TModel model)
        {
            // Matches by the model's Equals, the same equality the reconciliation's dictionary
            // uses, and returns null when no child holds the model; every child must be a T or the
            // cast throws.
            return Nodes.Cast<T>().FirstOrDefault(node => node.Model.Equals(model));
        }

        public override ContextMenuStrip MakeContextMenuStrip()
        {
            ContextMenuStrip = new ContextMenuStrip();
            var addMenuItem = new ToolStripMenuItem(_contextMenuAddText);
            addMenuItem.Click += NewModel;
            // The enabled state is taken when the strip is built, and NewModel checks CanExecute
            // again when the item is clicked.
            addMenuItem.Enabled = _addCommand.CanExecute(null);
            ContextMenuStrip.Items.Clear();
            ContextMenuStrip.Items.Add(addMenuItem);
            return ContextMenuStrip;
        }

        void IChangeListener<IRepository<TModel>>.OnChange(IRepository<TModel> state)
        {
            // The reconciliation runs through the dispatcher instead of touching Nodes directly on
            // the notifying thread.
            Dispatcher.Invoke(UpdateChildNodes);
        }

        private void UpdateChildNodes()
        {
            // Existing children are keyed by model, so two children with equal models make
            // ToDictionary throw. Entries still left after the loop are children with no live
            // model.
            var children = Nodes.Cast<T>().ToDictionary(x => x.Model, y => y);
            // For example, with children for A and B and a repository returning B and C, B's entry
            // is taken out of the dictionary, a node for C is created, and A's node is left over
            // and removed below.
            foreach (var model in _repository.GetAll().ToArray())
            {
                var deleteFlagable = model as IDeleteFlagable;
                // A deleted-flagged model is skipped, so any existing child for it stays in the
                // dictionary and is removed below.
                if (deleteFlagable != null && deleteFlagable.Deleted)
                {
                    continue;
                }
                if (children.ContainsKey(model))
                {
                    children.Remove(model);
                }
                else
                {
                    Nodes.Add(_factory(model));
                }
            }
            foreach (T child in children.Values)
            {
                // For the child types shown, Close ends the child's model subscription before the
                // node leaves the tree.
                child.Close();
                Nodes.Remove(child);
            }
        }

        private void NewModel(object sender, System.EventArgs e)
        {
            if (_addCommand.CanExecute(null))
            {
                _addCommand.Execute(null);
            }
        }


    }
}
