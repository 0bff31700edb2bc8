using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.DataChannels.ProtocolDrivers;
using RtuAdmin.App.Framework.DataChannels.States;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.Framework.Protocol.Tcp;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The dependency-injection container building a protocol driver through the program's own
    /// builders: the channel factory's system, the TCP driver subsystem inside it, its singletons,
    /// decorators and the broadcast of transaction outcomes to the controllers that listen.
    /// </summary>
    public class ContainerTests
    {
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

        [Fact]
        public void TcpDriverBuiltByTheContainerConnectsToTheRtu()
        {
            var rtu = new TcpListener(IPAddress.Loopback, 0);
            rtu.Start();
            try
            {
                var port = ((IPEndPoint) rtu.LocalEndpoint).Port;
                var factory = new TcpProtocolDriverChannelFactory(new TcpConnectionParameters(IPAddress.Loopback, port),
                    new Cp30DeviceInfo(), ZenmezoLogger.GetRootLogger("ContainerTests"));

                var driver = factory.Create();
                Assert.IsType<ProtocolDriverDataChannel>(driver.DataChannel);
                Assert.IsType<TcpClientDataStream>(driver.DataStream);

                var accepted = rtu.AcceptTcpClientAsync();
                var states = new StateRecorder();
                driver.DataChannel.Start(states);
                driver.DataChannel.Open();

                Assert.True(accepted.Wait(Patience), "The driver did not connect to the RTU.");
                Assert.True(states.WaitFor(ChannelState.OpenConnected), "The connect outcome did not reach the channel.");
                driver.DataChannel.Stop();
                accepted.Result.Close();
            }
            finally
            {
                rtu.Stop();
            }
        }

        private class StateRecorder : IStateListener<ChannelState>
        {
            private readonly List<ChannelState> _states = new List<ChannelState>();

            public void OnStateChange(ChannelState value)
            {
                lock (_states)
                {
                    _states.Add(value);
                    Monitor.PulseAll(_states);
                }
            }

            public bool WaitFor(ChannelState state)
            {
                var deadline = DateTime.UtcNow + Patience;
                lock (_states)
                {
                    while (!_states.Contains(state))
                    {
                        var left = deadline - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            return false;
                        }
                        Monitor.Wait(_states, left);
                    }
                    return true;
                }
            }
        }
    }
}
