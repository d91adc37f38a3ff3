using System.ServiceModel;
using System;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="IRSPClusterService")]
public interface IRSPClusterService
{
    
    // CODEGEN: Generating message contract since the operation SolveWorkbook is neither RPC nor document wrapped.
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSPClusterService/SolveWorkbook", ReplyAction="http://tempuri.org/IRSPClusterService/SolveWorkbookResponse")]
    SolveWorkbookResponse SolveWorkbook(SolveWorkbookRequest request);
    
    [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSPClusterService/SolveWorkbook", ReplyAction="http://tempuri.org/IRSPClusterService/SolveWorkbookResponse")]
    System.IAsyncResult BeginSolveWorkbook(SolveWorkbookRequest request, System.AsyncCallback callback, object asyncState);
    
    SolveWorkbookResponse EndSolveWorkbook(System.IAsyncResult result);
}
