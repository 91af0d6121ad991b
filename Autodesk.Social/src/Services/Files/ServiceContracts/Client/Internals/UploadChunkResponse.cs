namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UploadChunkResponse {
        
        public UploadChunkResponse() {
        }
    }
}
