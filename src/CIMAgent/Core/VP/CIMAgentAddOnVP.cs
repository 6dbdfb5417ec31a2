/*
 * Defines the VP add-on. The constructor enables the add-on only if the VP product is detected as
 * installed, and takes its name and revision from AgentRevisionVP. CreateFunction returns an
 * AddOnFunctionsVP built with default factories. Both service factory methods read a new
 * configuration and build an unopened WCF ServiceHost. That host listens over net.tcp on localhost
 * at the configured port and uses Windows credentials with encrypted and signed transport.
 */
using System;
using System.Net.Security;
using System.ServiceModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AddOn;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP
{
    using System.ServiceModel.Description;

    /// <summary>
    /// VP世代のAgent用addOn機能を定義するクラス
    /// </summary>
    public class CIMAgentAddOnVP : CIMAgentAddOn
    {
        #region デフォルトコンストラクタ

        /// <summary>
        /// CIMAgentAddOnVPクラスのインスタンスを生成する。
        /// </summary>
        public CIMAgentAddOnVP()
        {
            // Installation is checked once, at construction, so a later install or removal is not
            // seen by this instance.
            this.IsEnable = ProductCollectorVP.IsVPInstalled();
            this.Name = AgentRevisionVP.Name;
            this.Revision = AgentRevisionVP.Revision;
        }

        #endregion

        /// <summary>
        /// VPアドオン用IAddOnFunctionsVP実装クラスを生成する
        /// </summary>
        /// <returns>IAddOnFunctions実装クラスのインスタンス</returns>
        public override AddOnFunctions CreateFunction()
        {
            return new AddOnFunctionsVP();
        }

        /// <see cref="CIMAgentAddOn.CreateAccessorService()"/>
        public override ServiceHost CreateAccessorService()
        {
            var config = new CIMAgentConfiguration4Agent();
            return CreateVPService(typeof(ICIMAccessorServiceVP), typeof(CIMAccessorServiceVP), config);
        }

        /// <see cref="CIMAgentAddOn.CreateAgentService()"/>
        public override ServiceHost CreateAgentService()
        {
            var config = new CIMAgentConfiguration4Agent();
            return CreateVPService(typeof(ICIMAgentServiceVP), typeof(CIMAgentServiceVP), config);
        }

        /// <summary>
        /// VP用WCFサービスを作成する。
        /// </summary>
        /// <param name="interfaceService">WCFインターフェース情報</param>
        /// <param name="service">WCFサービス情報</param>
        /// <param name="config">CIMAgent構成管理クラス</param>
        /// <returns>VP用WCFサービスオブジェクト</returns>
        private ServiceHost CreateVPService(Type interfaceService, Type service, CIMAgentConfiguration4Agent config)
        {
            // CIM-SDKの通信に使われるポート番号と通信方式を取得
            int port;
            NetTcpBinding binding;
            config.GetCIMAgentServerBinding(out port, out binding);

            Uri address = new Uri(string.Format("net.tcp://localhost:{0}/Welbetor/{1}", port, service.Name));

            // マシン内での認証はWindows認証
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;

            // マシン内のため、セキュリティ強度はEncryptAndSign固定
            binding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;

            // マシン内での認証はWindows認証
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;

            // The host is returned without being opened, so the caller must call Open before it
            // accepts requests.
            ServiceHost svr = new ServiceHost(service, new Uri[]{ address });
            // An empty relative address places the endpoint directly at the base address built
            // above.
            svr.AddServiceEndpoint(interfaceService, binding, "");

            return svr;
        }
    }
}
