namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="FileDownloadMessageStream", WrapperNamespace="http://autodesk.com/files/2009/01", IsWrapped=true)]
    public class FileDownloadMessageStream {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://autodesk.com/files/2009/01")]
        public System.Collections.Generic.Dictionary<string, object> Attributes;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://autodesk.com/files/2009/01")]
        public string FileId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://autodesk.com/files/2009/01")]
        public long StreamLength;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://autodesk.com/files/2009/01", Order=0)]
        public System.IO.Stream Stream;
        
        public FileDownloadMessageStream() {
        }
        
        public FileDownloadMessageStream(System.Collections.Generic.Dictionary<string, object> Attributes, string FileId, long StreamLength, System.IO.Stream Stream) {
            this.Attributes = Attributes;
            this.FileId = FileId;
            this.StreamLength = StreamLength;
            this.Stream = Stream;
        }
    }
}
