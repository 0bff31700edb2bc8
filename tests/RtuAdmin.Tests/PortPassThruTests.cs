using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using RtuAdmin.App.Context;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Context;
using RtuAdmin.App.Framework.DataLayer;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Models;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Utilities;
using RtuAdmin.PortPassThrus;
using RtuAdmin.PortPassThrus.Commands;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class PortPassThruTests
    {
        // An object of interface T whose property values are given by name; every call is recorded.
        private class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            public readonly List<string> Calls = new List<string>();

            public Fake() : base(typeof (T))
            {
            }

            public T Object
            {
                get { return (T) GetTransparentProxy(); }
            }

            public Fake<T> With(string property, object value)
            {
                _values["get_" + property] = value;
                return this;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage) message;
                object result;
                if (call.MethodName == "Equals")
                    result = ReferenceEquals(call.Args[0], GetTransparentProxy());
                else if (call.MethodName == "GetHashCode")
                    result = RuntimeHelpers.GetHashCode(this);
                else if (!_values.TryGetValue(call.MethodName, out result))
                {
                    Calls.Add(call.MethodName);
                    var type = ((MethodInfo) call.MethodBase).ReturnType;
                    result = type.IsValueType && type != typeof (void) ? Activator.CreateInstance(type) : null;
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static readonly ILogger Logger = new NLogLogger("PortPassThruTests");

        private static SelectedContextManager Context()
        {
            return new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(), Logger);
        }

        private static IPortModel Port(bool ethernet, EntityState state = EntityState.Clean, RtuProtocolType protocol = RtuProtocolType.TerminalServer)
        {
            var portProtocol = new Fake<IPortProtocolModel>().With("ProtocolType", protocol).Object;
            return new Fake<IPortModel>()
                .With("IsEthernet", ethernet).With("IsSerial", !ethernet)
                .With("EntityState", state).With("Token", new EntityToken())
                .With("SelectedProtocols", new SynchronisableBindingList<IPortProtocolModel>(new List<IPortProtocolModel> {portProtocol}))
                .Object;
        }

        private static IPortPassThruModel Route(IPortModel ethernet, IPortModel serial)
        {
            return new Fake<IPortPassThruModel>().With("EthernetPort", ethernet).With("SerialPort", serial).Object;
        }

        private static IRtuModel Rtu(IPortModel[] ports, params IPortPassThruModel[] routes)
        {
            return new Fake<IRtuModel>()
                .With("Ports", ports)
                .With("PortPassThrus", new SynchronisableBindingList<IPortPassThruModel>(routes.ToList()))
                .Object;
        }

        [Fact]
        public void ARouteIsOfferedEveryTerminalServerEthernetPortButOnlyTheFreeSerialPorts()
        {
            IPortModel ethernet = Port(true), usedSerial = Port(false), freeSerial = Port(false);
            IPortModel removedSerial = Port(false, EntityState.Removed), otherProtocolSerial = Port(false, protocol: RtuProtocolType.MODBUS_RTU_SLAVE);
            var rtu = Rtu(new[] {ethernet, usedSerial, freeSerial, removedSerial, otherProtocolSerial}, Route(ethernet, usedSerial));
            var context = Context();
            context.OnFocusChanged(rtu);

            var ports = new TerminalServerPortsContextService(context, Logger);

            Assert.Equal(new[] {ethernet}, ports.GetAvailableEthernetPorts());
            Assert.Equal(new[] {freeSerial}, ports.GetAvailableSerialPorts());
        }

        [Fact]
        public void APortWithoutAUnitCanTakeFocusAndGiveItUp()
        {
            var context = new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(), Logger,
                new PortModel_RtuModel_None_Relationship(), new PortModel_PortPassThruModel_None_Relationships(),
                new PortPassThruModel_RtuModel_PortModel_Relationship(), new RtuModel_LegacyRtu_PortModel_Relationship(),
                new RtuModel_None_PortPassThruModel_Relationship());
            IPortModel unattached = Port(false), other = Port(false);

            context.OnFocusChanged(unattached);
            Assert.Equal(new object[] {unattached}, context.SelectedItems);
            context.OnFocusChanged(other);
            Assert.Equal(new object[] {other}, context.SelectedItems);
        }

        [Fact]
        public void AnAppliedEditKeepsItsChangesOnceAndACancelledEditRollsThemBack()
        {
            var repositories = new Fake<IModelRepositories>();
            var command = new EditPortRouteCommand(Context(), repositories.Object, null, IntPtr.Zero, Logger);
            var dialog = (IChangeListener<RunStatus>) command;

            dialog.OnChange(new RunStatus {State = RunningState.Running});
            dialog.OnChange(new RunStatus {State = RunningState.Stopped, Result = RunResult.Apply});
            dialog.OnChange(new RunStatus {State = RunningState.Stopped, Result = RunResult.Apply});
            dialog.OnChange(new RunStatus {State = RunningState.Running});
            dialog.OnChange(new RunStatus {State = RunningState.Stopped, Result = RunResult.Close});

            Assert.Equal(new[] {"DiscardRestorePoint", "RestoreFromLastRestorePoint"}, repositories.Calls);
        }

        [Fact]
        public void ClearingTheFocusOfAUnitAlsoClearsTheSelection()
        {
            var context = new SelectedContextManager(new ChangeBroadcaster<SelectedContextChangedEvent>(), Logger,
                new PortModel_RtuModel_None_Relationship(), new RtuModel_LegacyRtu_PortModel_Relationship());
            var rtu = Rtu(new IPortModel[0]);

            context.OnFocusChanged(rtu);
            context.OnFocusChanged();

            Assert.Empty(context.FocusedItems);
            Assert.Empty(context.SelectedItems);
        }
    }
}
