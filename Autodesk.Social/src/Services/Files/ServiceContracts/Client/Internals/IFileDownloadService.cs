namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://autodesk.com/files/2009/01", ConfigurationName="Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.IFileDownloadS" +
        "ervice")]
    public interface IFileDownloadService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://autodesk.com/files/2009/01/IFileDownloadService/DownloadFile", ReplyAction="http://autodesk.com/files/2009/01/IFileDownloadService/DownloadFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileFault), Action="http://autodesk.com/files/2009/01/IFileDownloadService/DownloadFileFileFaultFault" +
            "", Name="FileFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(NotFoundFault), Action="http://autodesk.com/files/2009/01/IFileDownloadService/DownloadFileNotFoundFaul" +
            "tFault", Name="NotFoundFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(FileNotYetAvailableFault), Action="http://autodesk.com/files/2009/01/IFileDownloadService/DownloadFileFileNotYetAvail" +
            "ableFaultFault", Name="FileNotYetAvailableFault")]
        FileDownloadMessageStream DownloadFile(FileDownloadMessage request);
    }
}
