namespace RSPClusterService
{
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RSPClusterReturn", Namespace="http://schemas.datacontract.org/2004/07/RSPClusterService")]
    [System.SerializableAttribute()]
    public partial class RSPClusterReturn : object, System.Runtime.Serialization.IExtensibleDataObject
    {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int runNumField;
        
        private int runStatusField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int runNum
        {
            get
            {
                return this.runNumField;
            }
            set
            {
                this.runNumField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int runStatus
        {
            get
            {
                return this.runStatusField;
            }
            set
            {
                this.runStatusField = value;
            }
        }
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.MessageContractAttribute(WrapperName="SolveWorkbook", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class SolveWorkbookRequest {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public int OptSim;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public int runNum;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
    public string workbookPath;
    
    public SolveWorkbookRequest() {
    }
    
    public SolveWorkbookRequest(int OptSim, int runNum, string workbookPath) {
        this.OptSim = OptSim;
        this.runNum = runNum;
        this.workbookPath = workbookPath;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.MessageContractAttribute(WrapperName="SolveWorkbookResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class SolveWorkbookResponse {
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public RSPClusterService.RSPClusterReturn SolveWorkbookResult;
    
    public SolveWorkbookResponse() {
    }
    
    public SolveWorkbookResponse(RSPClusterService.RSPClusterReturn SolveWorkbookResult) {
        this.SolveWorkbookResult = SolveWorkbookResult;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public partial class RSPClusterServiceClient : System.ServiceModel.ClientBase<IRSPClusterService>, IRSPClusterService {
    
    public RSPClusterServiceClient() {
    }
    
    public RSPClusterServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public RSPClusterServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public RSPClusterServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public RSPClusterServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public SolveWorkbookResponse SolveWorkbook(SolveWorkbookRequest request) {
        return base.Channel.SolveWorkbook(request);
    }
    
    public System.IAsyncResult BeginSolveWorkbook(SolveWorkbookRequest request, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginSolveWorkbook(request, callback, asyncState);
    }
    
    public SolveWorkbookResponse EndSolveWorkbook(System.IAsyncResult result) {
        return base.Channel.EndSolveWorkbook(result);
    }
}
