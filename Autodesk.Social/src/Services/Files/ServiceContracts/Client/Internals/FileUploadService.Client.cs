namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://autodesk.com/files/2009/01", ConfigurationName="Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.IFileUploadServ" +
        "ice")]
    public interface IFileUploadService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadStart", ReplyAction="http://autodesk.com/files/2009/01/IFileUploadService/UploadStartResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadStartFileFaultFault" +
            "", Name="FileFault")]
        string UploadStart(string applicationId, string scopingId, long contentLength, System.Collections.Generic.Dictionary<string, object> attributes, string finishedCallbackUrl);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadChunk", ReplyAction="http://autodesk.com/files/2009/01/IFileUploadService/UploadChunkResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadChunkFileFaultFault" +
            "", Name="FileFault")]
        UploadChunkResponse UploadChunk(FileUploadMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadFinish", ReplyAction="http://autodesk.com/files/2009/01/IFileUploadService/UploadFinishResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadFinishFileFaultFault" +
            "", Name="FileFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(CorruptFileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/UploadFinishCorruptFileFau" +
            "ltFault", Name="CorruptFileFault")]
        void UploadFinish(string uploadId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://autodesk.com/files/2009/01/IFileUploadService/SynchronousUpload", ReplyAction="http://autodesk.com/files/2009/01/IFileUploadService/SynchronousUploadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/SynchronousUploadFileFaultFault" +
            "", Name="FileFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileTooLargeFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/SynchronousUploadFileTooLargeFaultF" +
            "ault", Name="FileTooLargeFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(CorruptFileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/SynchronousUploadCorruptFileFa" +
            "ultFault", Name="CorruptFileFault")]
        SynchronousFileUploadResponseMessage SynchronousUpload(SynchronousFileUploadMessage request);

        [System.ServiceModel.OperationContractAttribute(Action="http://autodesk.com/files/2009/01/IFileUploadService/AbortUpload", ReplyAction="http://autodesk.com/files/2009/01/IFileUploadService/AbortUploadResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileFault), Action="http://autodesk.com/files/2009/01/IFileUploadService/AbortUploadFileFaultFault" +
            "", Name="FileFault")]
        void AbortUpload(string uploadId);
    }    
}
