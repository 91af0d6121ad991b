namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://vendor.example/files/2009/01", ConfigurationName="Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.IFilesService")]
    public interface IFilesService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/files/2009/01/IFilesService/GetFileById", ReplyAction="http://vendor.example/files/2009/01/IFilesService/GetFileByIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.FileFault), Action="http://vendor.example/files/2009/01/IFilesService/GetFileByIdFileFaultFault", Name="FileFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.NotFoundFault), Action="http://vendor.example/files/2009/01/IFilesService/GetFileByIdNotFoundFaultFault", Name="NotFoundFault")]
        Autodesk.Social.Services.Files.ServiceContracts.FileElement GetFileById(string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/files/2009/01/IFilesService/DeleteFile", ReplyAction="http://vendor.example/files/2009/01/IFilesService/DeleteFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.FileFault), Action="http://vendor.example/files/2009/01/IFilesService/DeleteFileFileFaultFault", Name="FileFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.NotFoundFault), Action="http://vendor.example/files/2009/01/IFilesService/DeleteFileNotFoundFaultFault", Name="NotFoundFault")]
        void DeleteFile(string fileId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/files/2009/01/IFilesService/UpdateFileAttributes", ReplyAction="http://vendor.example/files/2009/01/IFilesService/UpdateFileAttributesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.FileFault), Action="http://vendor.example/files/2009/01/IFilesService/UpdateFileAttributesFileFaultFault" +
            "", Name="FileFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.NotFoundFault), Action="http://vendor.example/files/2009/01/IFilesService/UpdateFileAttributesNotFoundFaultFa" +
            "ult", Name="NotFoundFault")]
        void UpdateFileAttributes(string fileId, System.Collections.Generic.Dictionary<string, object> newAttributeValues);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vendor.example/files/2009/01/IFilesService/GetFilesThatMatchAttributes", ReplyAction="http://vendor.example/files/2009/01/IFilesService/GetFilesThatMatchAttributesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Autodesk.Social.Services.Files.ServiceContracts.FileFault), Action="http://vendor.example/files/2009/01/IFilesService/GetFilesThatMatchAttributesFileFaul" +
            "tFault", Name="FileFault")]
        Autodesk.Social.Services.Files.ServiceContracts.FileElement[] GetFilesThatMatchAttributes(string applicationId, string scopingId, System.Collections.Generic.Dictionary<string, object> attributeValuesToMatch);
    }
}
