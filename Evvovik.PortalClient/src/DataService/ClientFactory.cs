using System;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Threading.Tasks;
using Evvovik.DentalPortal.Server.Interface;
using Evvovik.PortalClient.Domain;
using Evvovik.PortalClient.Domain.Model.Enum;
using Evvovik.PortalClient.Domain.RuntimeData.Interface;

namespace Evvovik.PortalClient.DataService.RuntimeData
{
    /// <summary>
    /// Builds the WCF clients of the DentalPortal services at the base address of the machine-scope portal setting
    /// PortalClientConstants.WebServiceUrlKey: basic HTTP(S), the server's DNS identity and timeouts (seconds) from the runtime data.
    /// </summary>
    public static class ClientFactory
    {
        public static SiICerecConnectOrderAsync GetCerecConnectOrderClient(IRuntimeData runtimeData, IMessageHandler messageHandler)
        {
            return create<SiICerecConnectOrderAsync, SiICerecConnectOrder>(runtimeData, messageHandler, "CerecConnectOrder");
        }

        public static SiIAuthenticationAsync GetAuthenticationClient(IRuntimeData runtimeData, IMessageHandler messageHandler)
        {
            return create<SiIAuthenticationAsync, SiIAuthentication>(runtimeData, messageHandler, "Authentication");
        }

        public static SiIPortalClientAsync GetPortalClientClient(IRuntimeData runtimeData, IMessageHandler messageHandler)
        {
            return create<SiIPortalClientAsync, SiIPortalClient>(runtimeData, messageHandler, "PortalClient");
        }

        private static TAsync create<TAsync, TContract>(IRuntimeData runtimeData, IMessageHandler messageHandler, string service)
        {
            var baseUrl = runtimeData.NovaConfigurationManager.CallGetPortalConfigString(ConfigScope.Machine, PortalClientConstants.WebServiceUrlKey,
                                                                                         PortalClientConstants.WcfServiceDefaultBaseUrl);
            var address = new Uri(new Uri(baseUrl.TrimEnd('/') + "/"), service);
            var binding = new BasicHttpBinding(address.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max
            };
            if (runtimeData.OpenTimeout > 0) binding.OpenTimeout = TimeSpan.FromSeconds(runtimeData.OpenTimeout);
            if (runtimeData.CloseTimeout > 0) binding.CloseTimeout = TimeSpan.FromSeconds(runtimeData.CloseTimeout);
            if (runtimeData.SendTimeout > 0) binding.SendTimeout = TimeSpan.FromSeconds(runtimeData.SendTimeout);
            if (runtimeData.ReceiveTimeout > 0) binding.ReceiveTimeout = TimeSpan.FromSeconds(runtimeData.ReceiveTimeout);
            var identity = string.IsNullOrWhiteSpace(runtimeData.DnsEndpointIdentity) ? null : new DnsEndpointIdentity(runtimeData.DnsEndpointIdentity);

            messageHandler.LogDebug(string.Format("ClientFactory - {0} at {1}", typeof(TContract).Name, address));
            var channel = new ChannelFactory<TContract>(binding, new EndpointAddress(address, identity)).CreateChannel();
            return (TAsync)new TaskClientProxy(typeof(TAsync), typeof(TContract), channel).GetTransparentProxy();
        }

        /// <summary>
        /// Serves a SiI*Async interface over a channel of its service contract: "XAsync" runs operation "X" on a worker
        /// thread and returns its task.
        /// </summary>
        private class TaskClientProxy : RealProxy
        {
            private static readonly System.Reflection.MethodInfo runMethod = typeof(TaskClientProxy).GetMethod(nameof(run), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            private readonly Type contract;
            private readonly object channel;

            public TaskClientProxy(Type asyncInterface, Type contract, object channel) : base(asyncInterface)
            {
                this.contract = contract;
                this.channel = channel;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var asyncMethod = (System.Reflection.MethodInfo)call.MethodBase;
                var operation = contract.GetMethod(asyncMethod.Name.Substring(0, asyncMethod.Name.Length - "Async".Length),
                                                   asyncMethod.GetParameters().Select(p => p.ParameterType).ToArray());
                var args = call.Args;
                Func<object> invoke = () =>
                {
                    try
                    {
                        return operation.Invoke(channel, args);
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                };
                var task = runMethod.MakeGenericMethod(asyncMethod.ReturnType.GetGenericArguments()[0]).Invoke(null, new object[] { invoke });
                return new ReturnMessage(task, null, 0, call.LogicalCallContext, call);
            }

            private static Task<T> run<T>(Func<object> invoke)
            {
                return Task.Run(() => (T)invoke());
            }
        }
    }
}

namespace Evvovik.PortalClient.DataService.RuntimeData.Mapping
{
    using AutoMapper;
    using Evvovik.DentalPortal.Server.WebService.SoapService;
    using Evvovik.PortalClient.Domain.Model;
    using Evvovik.PortalClient.Domain.Model.Results;
    using System.Collections.Generic;

    /// <summary>
    /// Sets up the static AutoMapper mapper once: the web service results map onto the domain results by name.
    /// </summary>
    public static class AutoMapperWrapper
    {
        private static readonly object initLock = new object();
        private static bool initialized;

        public static IMapper Mapper
        {
            get
            {
                Initialize();
                return AutoMapper.Mapper.Instance;
            }
        }

        public static void Initialize()
        {
            lock (initLock)
            {
                if (initialized)
                {
                    return;
                }
                AutoMapper.Mapper.Initialize(cfg =>
                {
                    cfg.CreateMissingTypeMaps = true;
                    cfg.CreateMap<wsGetFavoriteLabsSelectListResult, GetFavoriteReceiversSelectListResult>()
                       .ForMember(result => result.ReceiverList, option => option.MapFrom(ws => ws.LabList));
                    cfg.CreateMap<wsKeyValue, KeyValuePair<string, string>>().ConstructUsing(ws => new KeyValuePair<string, string>(ws.Key, ws.Value));
                    cfg.CreateMap<wsLab, Lab>();
                    cfg.CreateMap<Order, wsOrder>().ReverseMap();
                });
                initialized = true;
            }
        }
    }
}
