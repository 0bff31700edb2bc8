/*
 * Provides a base for domain models that tracks an entity lifecycle state, validates properties
 * through data-annotation attributes for IDataErrorInfo binding, and forwards change notifications
 * through a subscription it obtains from the subscription service when constructed. The model's
 * own PropertyChanged events and explicit NotifyChanged calls reach that subscription only once
 * the state has left Placeholder. The first move out of Placeholder also tells the repository that
 * its collection changed. Equality and hash codes rest on the EntityToken. Subclasses supply the
 * backing Entity and use the ChangeSubscription helpers to swap related objects, which rewires who
 * listens to whom and marks the model Dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.DataLayer.AccessDb;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.StateControl.Exceptions;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer.Models
{
    /// <summary>
    /// The base class for domain data objects.
    /// </summary>
    public abstract class ModelBase<T, TConcrete> : ObservableModelBase, IEquatable<T>, IEntity,
        IChangeListener<object>, IDataErrorInfo
        where T : class, IEntity
        where TConcrete : ModelBase<T, TConcrete>
    {
        #region Fields

        //This is a dictionary of strings corresponding to the Model's properties that can be validated.
        private readonly Dictionary<string, string> _errorList = new Dictionary<string, string>();

        /// <summary>
        /// Logger available to all sub-classes.
        /// </summary>
        protected readonly ILogger Logger;
        /// <summary>
        /// Subscription for type T with this model as its source; holding, resuming, notifying and
        /// closing all go through it.
        /// </summary>
        protected readonly ISubscription Subscription;
        private readonly IHoldableNotifier _repository;
        private readonly ISubscriptionService _subscriptionService;
        /// <summary>
        /// Starts as Placeholder; once it becomes Deleted, the setter refuses any other value.
        /// </summary>
        private EntityState _entityState;

        #endregion

        #region Constructors

        protected ModelBase(IHoldableNotifier repository, ISubscriptionService subscriptionService, EntityToken token,
            ILogger logger)
        {
            _repository = repository;
            _subscriptionService = subscriptionService;
            Logger = logger;
            _entityState = EntityState.Placeholder;
            Token = token;
            // subscriptionService is dereferenced here, so it must not be null; the other
            // dependencies are only stored.
            Subscription = subscriptionService.GetSubscription<T>(this);
            //Hook up the PropertyChanged event to handle our model invalidation
            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        /// <summary>
        /// PersistenceId reads this with a null check but writes through it without one, and
        /// OnIsDirty writes its state into it, so those two need a non-null Entity.
        /// </summary>
        protected abstract IEntity Entity { get; }

        #region IDataErrorInfo Members

        public string this[string columnName]
        {
            get
            {
                // Validation runs on every indexer read and also updates _errorList, so Error only
                // reports columns that have been queried through this indexer.
                return OnValidate(columnName);
            }
        }

        /// <summary>
        /// Each stored message is followed by a newline, so errors "A" and "B" give "A\nB\n"; no
        /// errors give an empty string.
        /// </summary>
        private string GetErrors()
        {
            string lsError = "";
            foreach (var lError in _errorList)
            {
                lsError += lError.Value;
                lsError += Environment.NewLine;
            }
            return lsError;
        }
        /// <summary>
        /// Called when an input value has changed. Validates the given property against its validation attributes.
        /// </summary>
        /// <param name="propertyName">The name of the property to validate</param>
        /// <returns></returns>
        private string OnValidate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("Invalid property name", propertyName);
            }

            string error = string.Empty;
            // A name with no matching public property makes GetProperty return null, so GetValue
            // throws.
            var value = GetType().GetProperty(propertyName).GetValue(this, null);
            var results = new List<ValidationResult>(2);
            var context = new ValidationContext(this, null, null);
            context.MemberName = propertyName;

            // Only the first failing result's message is kept, even if several attributes fail.
            var result = Validator.TryValidateProperty(value, context, results);

            if (!result)
            {
                var validationResult = results.First();
                error = validationResult.ErrorMessage;

            }

            // An existing entry is not overwritten, so if a still-invalid property's message
            // changes, Error keeps showing the first message until the property validates cleanly
            // and the entry is removed.
            if (error.Length > 0)
            {
                if (!_errorList.ContainsKey(propertyName))
                {
                    _errorList.Add(propertyName, error);
                }
            }
            else if (_errorList.ContainsKey(propertyName))
            {
                _errorList.Remove(propertyName);
            }

            return error;
        }

        public string Error
        {
            get
            {
                var d = this as IDeleteFlagable;
                // A model that implements IDeleteFlagable and is flagged Deleted reports no
                // errors, whatever is stored.
                if (d != null && d.Deleted) return string.Empty;
                return GetErrors();
            }
        }

        #endregion

        #region Properties

        public abstract void OnChange(object state);

        public EntityToken Token { get; private set; }

        public int PersistenceId
        {
            // Reads as 0 while there is no backing entity.
            get { return Entity == null ? 0 : Entity.PersistenceId; }
            set { Entity.PersistenceId = value; }
        }

        public EntityState EntityState

        {
            get { return _entityState; }
            set
            {
                // Setting the current value returns silently, so setting Deleted on a Deleted
                // model does not reach the throw below; any other value on a Deleted model throws.
                if (value == _entityState)
                    return;

                if (_entityState == EntityState.Deleted)
                {
                    throw new RtuAdminInvalidStateException(string.Format(
                        "Attempt to set a deleted model's state to {0}.", value));
                }

                var previousEntityState = _entityState;
                _entityState = value;

                // Raising this event also runs OnPropertyChanged, which notifies the subscription
                // unless the new state is Placeholder.
                RaisePropertyChanged("EntityState");

                // Collections should be notified only if model is created.
                // Other property changed events should not be raised for collections change.
                if (previousEntityState==EntityState.Placeholder)
                    _repository.NotifyCollectionChanged();
            }
        }
        #endregion

        #region Member methods

        /// <summary>
        /// Begin updating this object. Notifications are held until the scope is completed.
        /// </summary>
        public IDisposable GetUpdateScope()
        {
            return new HoldSubscriptionScope(this);
        }

        public void HoldNotifications()
        {
            Subscription.HoldNotifications();
        }

        public virtual void OnDeleted()
        {
            // Setting Deleted happens before Close, so anything triggered by that state change
            // still runs against an open subscription; a second call returns at the guard.
            if (EntityState == EntityState.Deleted) return;
            EntityState = EntityState.Deleted;
            Subscription.Close();
        }

        public abstract void Initialise();

        public void ResumeNotifications()
        {
            Subscription.ResumeNotifications();
        }

        /// <summary>
        /// Returns true if this is the given entity or a parent of it.
        /// </summary>
        public virtual bool IsSelfOrOwned(IEntity entity)
        {
            // Uses Equals(object), so this holds only for an object of the same runtime type with
            // an equal Token.
            return Equals(entity);
        }

        public bool IsDirty
        {
            // Placeholder and Deleted both count as dirty here.
            get { return EntityState != EntityState.Clean; }
            set
            {
                // Only false is accepted; it sets Clean, which throws on a Deleted model.
                if (value)
                    throw new InvalidOperationException();
                EntityState = EntityState.Clean;
            }
        }

        public bool Equals(T other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Compares tokens only, without the runtime-type check that Equals(object) makes.
            return Equals(Token, other.Token);
        }

        protected virtual void OnIsDirty()
        {
            EntityState = EntityState.Dirty;
            // Copies the new state to the backing entity, so the entity must exist.
            Entity.EntityState = EntityState;
        }


        protected void NotifyChanged()
        {
            // Suppressed in Placeholder, matching OnPropertyChanged.
            if (EntityState != EntityState.Placeholder)
                Subscription.NotifyChanged();
        }
        #endregion

        #region Fields

        private static ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            return (ValidationAttribute[]) property.GetCustomAttributes(
                typeof (ValidationAttribute), true);
        }

        //This method converts a property into a function that will
        //return the property's value. It does this by building an 
        //expression that will: for argument i on type TConcrete
        //return i.[property name] as object. The expression is then converted
        //to a compiled function and returned.
        private static Func<TConcrete, object> GetValueGetter(PropertyInfo property)
        {
            // Builds i => (object)i.Property; TypeAs boxes value-type properties. It is compiled
            // once per property when the static dictionary below is built.
            var instance = Expression.Parameter(typeof (TConcrete), "i");
            var propertyExpression = Expression.Property(instance, property);
            var propertyAsObjectExpression = Expression.TypeAs(propertyExpression,
                typeof (object));
            var lambdaExpression = Expression.Lambda(propertyAsObjectExpression,
                instance);
            return (Func<TConcrete, object>) lambdaExpression.Compile();
        }

        protected string GetPropertyErrors(string columnName, TConcrete instance)
        {
            // Uses the cached getters and validators, so no reflection runs per call. It returns
            // every failing message joined by newlines, unlike OnValidate, which keeps only the
            // first. A name with no validation attributes returns an empty string.
            if (PropertyGetters.ContainsKey(columnName))
            {
                var toValidate = PropertyGetters[columnName].Invoke(instance);
                var errors =
                    validators[columnName]
                        .Where(v => !v.IsValid(toValidate))
                        .Select(v => v.ErrorMessage)
                        .ToArray();
                return String.Join(Environment.NewLine, errors);
            }

            return String.Empty;
        }

        //This dictionary contains all properties on the TConcrete type that have validations
        //as the keys, to the compiled functions that get each property as the values. This
        //avoids us needing to calculate the value expression each time we validate a property. 
        private static readonly Dictionary<string, Func<TConcrete, object>> PropertyGetters =
            typeof(TConcrete).GetProperties()
                .Where(p => GetValidations(p).Length > 0)
                .ToDictionary(p => p.Name, GetValueGetter);

        //This just caches the contents of the attributes in a dictionary.
        private static readonly Dictionary<string, ValidationAttribute[]> validators =
            typeof(TConcrete).GetProperties()
                .Where(p => GetValidations(p).Length > 0)
                .ToDictionary(p => p.Name, GetValidations);

        #endregion

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raises nothing until the model leaves Placeholder; this mirrors NotifyChanged.
            if(EntityState != EntityState.Placeholder)
                Subscription.NotifyChanged();
        }

        #region Overrides of Object

        public bool Equals(T x, T y)
        {
            // Dereferences x, so a null x throws.
            return x.Equals(y);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type before comparing tokens.
            if (obj.GetType() != GetType()) return false;
            return Equals((T) obj);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            // Based on Token, which keeps it consistent with token-based equality.
            return Token.GetHashCode();
        }

        public override string ToString()
        {
            // For a model with no backing entity, this prints the token followed by "ID 0".
            return string.Format("Model {0}, ID {1}", Token, PersistenceId);
        }

        #endregion

        #region Subscription related methods

        /// <summary>
        /// Change the model used as subscription source and replace it with new one.
        /// </summary>
        protected void ChangeRelatedSubscription<T1> (ref T1 current, T1 newValue)
            where T1 : IChangeListener<object>
        {
            var oldValue = current;
            current = newValue;

            // The field is replaced first. Then the old related object's subscription stops
            // listening to this model and the new one's starts, and each is told this model
            // changed. This method does not check whether the value actually differs or whether
            // the model is Deleted.
            ISubscription oldValueSubscription = _subscriptionService.GetSubscription<T1>(oldValue);
            oldValueSubscription.StopListeningTo(this);
            oldValueSubscription.OnChanged(this);

            var newValueSubscription = _subscriptionService.GetSubscription<T1>(current);
            newValueSubscription.StartListeningTo(this);
            newValueSubscription.OnChanged(this);

            // Always marks this model Dirty and notifies, even when newValue is the same object.
            EntityState = EntityState.Dirty;
            Subscription.NotifyChanged();
        }

        protected void ChangeSubscription<T1>(ref T1 current, T1 newValue) where T1 : class
        {
            var oldValue = current;
            current = newValue;
            // Here this model's own subscription moves its listening from the old value to the new
            // one. On a Deleted model the reference is still replaced, but no listening starts and
            // the state is not touched.
            Subscription.StopListeningTo(oldValue);
            if (EntityState != EntityState.Deleted)
            {
                Subscription.StartListeningTo(current);
                EntityState = EntityState.Dirty;
                Subscription.NotifyChanged();
            }
        }

        protected void ChangeSubscriptions(ref IPortModel[] currentValues, IPortModel[] newValues)
        {
            // Treats the arrays as unchanged when they have the same length and every current
            // token appears in newValues, so [A,B] replaced by [B,A] returns early. A null array
            // on either side throws here.
            if (currentValues.Length == newValues.Length &&
                currentValues.All(x => newValues.Any(y => y.Token == x.Token)))
                return;

            // Unlike ChangeSubscription, a Deleted model keeps its current array untouched.
            if (EntityState == EntityState.Deleted)
                return;

            var oldValue = currentValues;
            currentValues = newValues;
            foreach (var val in oldValue)
            {
                Subscription.StopListeningTo(val);
            }

            if (EntityState != EntityState.Deleted)
            {
                foreach (var val in currentValues)
                {
                    Subscription.StartListeningTo(val);
                }
                EntityState = EntityState.Dirty;
                Subscription.NotifyChanged();
            }
        }
        #endregion
    }
}
