// Generated types of the licence web service reference (LicenseService2012) that ServiceSoapClient names,
// written as the WCF service-reference generator writes them (XmlSerializer, wrapped message contracts).
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace SATDownloaderCore.LicenseService2012
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "LicenseService2012.ServiceSoap")]
	public interface ServiceSoap
	{
		[OperationContract(Action = "http://tempuri.org/HelloWorld", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		HelloWorldResponse HelloWorld(HelloWorldRequest request);

		[OperationContract(Action = "http://tempuri.org/HelloWorld", ReplyAction = "*")]
		Task<HelloWorldResponse> HelloWorldAsync(HelloWorldRequest request);

		[OperationContract(Action = "http://tempuri.org/GetLicenseOwner", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetLicenseOwnerResponse GetLicenseOwner(GetLicenseOwnerRequest request);

		[OperationContract(Action = "http://tempuri.org/GetLicenseOwner", ReplyAction = "*")]
		Task<GetLicenseOwnerResponse> GetLicenseOwnerAsync(GetLicenseOwnerRequest request);

		[OperationContract(Action = "http://tempuri.org/CreateProject", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		CreateProjectResponse CreateProject(CreateProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/CreateProject", ReplyAction = "*")]
		Task<CreateProjectResponse> CreateProjectAsync(CreateProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/UpdateProjectVersion", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		UpdateProjectVersionResponse UpdateProjectVersion(UpdateProjectVersionRequest request);

		[OperationContract(Action = "http://tempuri.org/UpdateProjectVersion", ReplyAction = "*")]
		Task<UpdateProjectVersionResponse> UpdateProjectVersionAsync(UpdateProjectVersionRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProjects", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetProjectsResponse GetProjects(GetProjectsRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProjects", ReplyAction = "*")]
		Task<GetProjectsResponse> GetProjectsAsync(GetProjectsRequest request);

		[OperationContract(Action = "http://tempuri.org/GetLicense", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetLicenseResponse GetLicense(GetLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/GetLicense", ReplyAction = "*")]
		Task<GetLicenseResponse> GetLicenseAsync(GetLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/CanCreateNewProject", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		CanCreateNewProjectResponse CanCreateNewProject(CanCreateNewProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/CanCreateNewProject", ReplyAction = "*")]
		Task<CanCreateNewProjectResponse> CanCreateNewProjectAsync(CanCreateNewProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/VerifyLicenseExpiration", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		VerifyLicenseExpirationResponse VerifyLicenseExpiration(VerifyLicenseExpirationRequest request);

		[OperationContract(Action = "http://tempuri.org/VerifyLicenseExpiration", ReplyAction = "*")]
		Task<VerifyLicenseExpirationResponse> VerifyLicenseExpirationAsync(VerifyLicenseExpirationRequest request);

		[OperationContract(Action = "http://tempuri.org/SaveSecurityInfo", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SaveSecurityInfoResponse SaveSecurityInfo(SaveSecurityInfoRequest request);

		[OperationContract(Action = "http://tempuri.org/SaveSecurityInfo", ReplyAction = "*")]
		Task<SaveSecurityInfoResponse> SaveSecurityInfoAsync(SaveSecurityInfoRequest request);

		[OperationContract(Action = "http://tempuri.org/RecoverSecurityCode", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		RecoverSecurityCodeResponse RecoverSecurityCode(RecoverSecurityCodeRequest request);

		[OperationContract(Action = "http://tempuri.org/RecoverSecurityCode", ReplyAction = "*")]
		Task<RecoverSecurityCodeResponse> RecoverSecurityCodeAsync(RecoverSecurityCodeRequest request);

		[OperationContract(Action = "http://tempuri.org/GetMinetraConnectionInfo", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetMinetraConnectionInfoResponse GetMinetraConnectionInfo(GetMinetraConnectionInfoRequest request);

		[OperationContract(Action = "http://tempuri.org/GetMinetraConnectionInfo", ReplyAction = "*")]
		Task<GetMinetraConnectionInfoResponse> GetMinetraConnectionInfoAsync(GetMinetraConnectionInfoRequest request);

		[OperationContract(Action = "http://tempuri.org/GetDatabaseUse", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetDatabaseUseResponse GetDatabaseUse(GetDatabaseUseRequest request);

		[OperationContract(Action = "http://tempuri.org/GetDatabaseUse", ReplyAction = "*")]
		Task<GetDatabaseUseResponse> GetDatabaseUseAsync(GetDatabaseUseRequest request);

		[OperationContract(Action = "http://tempuri.org/DeleteProject", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		DeleteProjectResponse DeleteProject(DeleteProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/DeleteProject", ReplyAction = "*")]
		Task<DeleteProjectResponse> DeleteProjectAsync(DeleteProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProject", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetProjectResponse GetProject(GetProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProject", ReplyAction = "*")]
		Task<GetProjectResponse> GetProjectAsync(GetProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProjectByCode", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetProjectByCodeResponse GetProjectByCode(GetProjectByCodeRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProjectByCode", ReplyAction = "*")]
		Task<GetProjectByCodeResponse> GetProjectByCodeAsync(GetProjectByCodeRequest request);

		[OperationContract(Action = "http://tempuri.org/LoadBlacklist", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		LoadBlacklistResponse LoadBlacklist(LoadBlacklistRequest request);

		[OperationContract(Action = "http://tempuri.org/LoadBlacklist", ReplyAction = "*")]
		Task<LoadBlacklistResponse> LoadBlacklistAsync(LoadBlacklistRequest request);

		[OperationContract(Action = "http://tempuri.org/LoadBlacklistIndividual", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		LoadBlacklistIndividualResponse LoadBlacklistIndividual(LoadBlacklistIndividualRequest request);

		[OperationContract(Action = "http://tempuri.org/LoadBlacklistIndividual", ReplyAction = "*")]
		Task<LoadBlacklistIndividualResponse> LoadBlacklistIndividualAsync(LoadBlacklistIndividualRequest request);

		[OperationContract(Action = "http://tempuri.org/ExistsRFC", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		ExistsRFCResponse ExistsRFC(ExistsRFCRequest request);

		[OperationContract(Action = "http://tempuri.org/ExistsRFC", ReplyAction = "*")]
		Task<ExistsRFCResponse> ExistsRFCAsync(ExistsRFCRequest request);

		[OperationContract(Action = "http://tempuri.org/ListasRFC", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		ListasRFCResponse ListasRFC(ListasRFCRequest request);

		[OperationContract(Action = "http://tempuri.org/ListasRFC", ReplyAction = "*")]
		Task<ListasRFCResponse> ListasRFCAsync(ListasRFCRequest request);

		[OperationContract(Action = "http://tempuri.org/CreateDemoLicense", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		CreateDemoLicenseResponse CreateDemoLicense(CreateDemoLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/CreateDemoLicense", ReplyAction = "*")]
		Task<CreateDemoLicenseResponse> CreateDemoLicenseAsync(CreateDemoLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/GetSatelliteSerialKey", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetSatelliteSerialKeyResponse GetSatelliteSerialKey(GetSatelliteSerialKeyRequest request);

		[OperationContract(Action = "http://tempuri.org/GetSatelliteSerialKey", ReplyAction = "*")]
		Task<GetSatelliteSerialKeyResponse> GetSatelliteSerialKeyAsync(GetSatelliteSerialKeyRequest request);

		[OperationContract(Action = "http://tempuri.org/RegisterSatellite", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		RegisterSatelliteResponse RegisterSatellite(RegisterSatelliteRequest request);

		[OperationContract(Action = "http://tempuri.org/RegisterSatellite", ReplyAction = "*")]
		Task<RegisterSatelliteResponse> RegisterSatelliteAsync(RegisterSatelliteRequest request);

		[OperationContract(Action = "http://tempuri.org/UnregisterSatellite", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		UnregisterSatelliteResponse UnregisterSatellite(UnregisterSatelliteRequest request);

		[OperationContract(Action = "http://tempuri.org/UnregisterSatellite", ReplyAction = "*")]
		Task<UnregisterSatelliteResponse> UnregisterSatelliteAsync(UnregisterSatelliteRequest request);

		[OperationContract(Action = "http://tempuri.org/SatelliteSerialIsValidForRegister", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SatelliteSerialIsValidForRegisterResponse SatelliteSerialIsValidForRegister(SatelliteSerialIsValidForRegisterRequest request);

		[OperationContract(Action = "http://tempuri.org/SatelliteSerialIsValidForRegister", ReplyAction = "*")]
		Task<SatelliteSerialIsValidForRegisterResponse> SatelliteSerialIsValidForRegisterAsync(SatelliteSerialIsValidForRegisterRequest request);

		[OperationContract(Action = "http://tempuri.org/RegisterSatelliteSerialKey", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		RegisterSatelliteSerialKeyResponse RegisterSatelliteSerialKey(RegisterSatelliteSerialKeyRequest request);

		[OperationContract(Action = "http://tempuri.org/RegisterSatelliteSerialKey", ReplyAction = "*")]
		Task<RegisterSatelliteSerialKeyResponse> RegisterSatelliteSerialKeyAsync(RegisterSatelliteSerialKeyRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProjectSerialKey", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetProjectSerialKeyResponse GetProjectSerialKey(GetProjectSerialKeyRequest request);

		[OperationContract(Action = "http://tempuri.org/GetProjectSerialKey", ReplyAction = "*")]
		Task<GetProjectSerialKeyResponse> GetProjectSerialKeyAsync(GetProjectSerialKeyRequest request);

		[OperationContract(Action = "http://tempuri.org/GetTrainingSatellites", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetTrainingSatellitesResponse GetTrainingSatellites(GetTrainingSatellitesRequest request);

		[OperationContract(Action = "http://tempuri.org/GetTrainingSatellites", ReplyAction = "*")]
		Task<GetTrainingSatellitesResponse> GetTrainingSatellitesAsync(GetTrainingSatellitesRequest request);

		[OperationContract(Action = "http://tempuri.org/CreateTrainingProject", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		CreateTrainingProjectResponse CreateTrainingProject(CreateTrainingProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/CreateTrainingProject", ReplyAction = "*")]
		Task<CreateTrainingProjectResponse> CreateTrainingProjectAsync(CreateTrainingProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/GetObtenerVersion", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetObtenerVersionResponse GetObtenerVersion(GetObtenerVersionRequest request);

		[OperationContract(Action = "http://tempuri.org/GetObtenerVersion", ReplyAction = "*")]
		Task<GetObtenerVersionResponse> GetObtenerVersionAsync(GetObtenerVersionRequest request);

		[OperationContract(Action = "http://tempuri.org/GetVersionByLicenseAndProject", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetVersionByLicenseAndProjectResponse GetVersionByLicenseAndProject(GetVersionByLicenseAndProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/GetVersionByLicenseAndProject", ReplyAction = "*")]
		Task<GetVersionByLicenseAndProjectResponse> GetVersionByLicenseAndProjectAsync(GetVersionByLicenseAndProjectRequest request);

		[OperationContract(Action = "http://tempuri.org/GetObtenerUrlDescarga", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetObtenerUrlDescargaResponse GetObtenerUrlDescarga(GetObtenerUrlDescargaRequest request);

		[OperationContract(Action = "http://tempuri.org/GetObtenerUrlDescarga", ReplyAction = "*")]
		Task<GetObtenerUrlDescargaResponse> GetObtenerUrlDescargaAsync(GetObtenerUrlDescargaRequest request);

		[OperationContract(Action = "http://tempuri.org/GetFoliosLicense", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetFoliosLicenseResponse GetFoliosLicense(GetFoliosLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/GetFoliosLicense", ReplyAction = "*")]
		Task<GetFoliosLicenseResponse> GetFoliosLicenseAsync(GetFoliosLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/SetFoliosLicense", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SetFoliosLicenseResponse SetFoliosLicense(SetFoliosLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/SetFoliosLicense", ReplyAction = "*")]
		Task<SetFoliosLicenseResponse> SetFoliosLicenseAsync(SetFoliosLicenseRequest request);

		[OperationContract(Action = "http://tempuri.org/GetFoliosDescargados", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetFoliosDescargadosResponse GetFoliosDescargados(GetFoliosDescargadosRequest request);

		[OperationContract(Action = "http://tempuri.org/GetFoliosDescargados", ReplyAction = "*")]
		Task<GetFoliosDescargadosResponse> GetFoliosDescargadosAsync(GetFoliosDescargadosRequest request);

		[OperationContract(Action = "http://tempuri.org/SaveInfoCambioCFDI33", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		SaveInfoCambioCFDI33Response SaveInfoCambioCFDI33(SaveInfoCambioCFDI33Request request);

		[OperationContract(Action = "http://tempuri.org/SaveInfoCambioCFDI33", ReplyAction = "*")]
		Task<SaveInfoCambioCFDI33Response> SaveInfoCambioCFDI33Async(SaveInfoCambioCFDI33Request request);

		[OperationContract(Action = "http://tempuri.org/GetTellMeProjects", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		GetTellMeProjectsResponse GetTellMeProjects(GetTellMeProjectsRequest request);

		[OperationContract(Action = "http://tempuri.org/GetTellMeProjects", ReplyAction = "*")]
		Task<GetTellMeProjectsResponse> GetTellMeProjectsAsync(GetTellMeProjectsRequest request);

		[OperationContract(Action = "http://tempuri.org/RegisterTellMe", ReplyAction = "*")]
		[XmlSerializerFormat(SupportFaults = true)]
		RegisterTellMeResponse RegisterTellMe(RegisterTellMeRequest request);

		[OperationContract(Action = "http://tempuri.org/RegisterTellMe", ReplyAction = "*")]
		Task<RegisterTellMeResponse> RegisterTellMeAsync(RegisterTellMeRequest request);
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	[XmlRoot(Namespace = "http://tempuri.org/", IsNullable = false)]
	public partial class AuthSoapHd
	{
		[XmlElement(Order = 0)]
		public string UserName { get; set; }

		[XmlElement(Order = 1)]
		public string Password { get; set; }
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_ClientInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_FoliosControlInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_LicenseInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_ProjectInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_ProjectTellMeInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_SatelliteInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_SatelliteSerialKeyInfo
	{
	}

	[GeneratedCode("System.Xml", "4.8.3752.0")]
	[Serializable]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[XmlType(Namespace = "http://tempuri.org/")]
	public partial class CLS_ServerInfo
	{
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "HelloWorld", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class HelloWorldRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "HelloWorldResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class HelloWorldResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string HelloWorldResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetLicenseOwner", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetLicenseOwnerRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int LicenseId;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetLicenseOwnerResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetLicenseOwnerResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ClientInfo GetLicenseOwnerResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CreateProject", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CreateProjectRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ProjectInfo ProjectInfo;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CreateProjectResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CreateProjectResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int CreateProjectResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "UpdateProjectVersion", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class UpdateProjectVersionRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ProjectId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string ProductVersion;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "UpdateProjectVersionResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class UpdateProjectVersionResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool UpdateProjectVersionResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjects", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectsRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjectsResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectsResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ProjectInfo[] GetProjectsResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetLicense", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetLicenseRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetLicenseResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetLicenseResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_LicenseInfo GetLicenseResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CanCreateNewProject", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CanCreateNewProjectRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CanCreateNewProjectResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CanCreateNewProjectResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool CanCreateNewProjectResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "VerifyLicenseExpiration", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class VerifyLicenseExpirationRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "VerifyLicenseExpirationResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class VerifyLicenseExpirationResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string VerifyLicenseExpirationResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SaveSecurityInfo", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SaveSecurityInfoRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int LicenseId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string SecurityCode;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
		public string Email;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 3)]
		public string SecretQuestion;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 4)]
		public string SecretAnswer;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SaveSecurityInfoResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SaveSecurityInfoResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool SaveSecurityInfoResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RecoverSecurityCode", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RecoverSecurityCodeRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int LicenseId;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RecoverSecurityCodeResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RecoverSecurityCodeResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool RecoverSecurityCodeResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetMinetraConnectionInfo", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetMinetraConnectionInfoRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetMinetraConnectionInfoResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetMinetraConnectionInfoResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ServerInfo GetMinetraConnectionInfoResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetDatabaseUse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetDatabaseUseRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ProjectId;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetDatabaseUseResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetDatabaseUseResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int GetDatabaseUseResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "DeleteProject", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class DeleteProjectRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ProjectId;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "DeleteProjectResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class DeleteProjectResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool DeleteProjectResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProject", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ProjectId;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjectResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ProjectInfo GetProjectResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjectByCode", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectByCodeRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SerialKey;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string ProjectCode;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjectByCodeResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectByCodeResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ProjectInfo GetProjectByCodeResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "LoadBlacklist", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class LoadBlacklistRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "LoadBlacklistResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class LoadBlacklistResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int LoadBlacklistResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "LoadBlacklistIndividual", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class LoadBlacklistIndividualRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "LoadBlacklistIndividualResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class LoadBlacklistIndividualResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int LoadBlacklistIndividualResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "ExistsRFC", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class ExistsRFCRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string RFC;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "ExistsRFCResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class ExistsRFCResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ExistsRFCResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "ListasRFC", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class ListasRFCRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string RFC;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "ListasRFCResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class ListasRFCResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string[] ListasRFCResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CreateDemoLicense", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CreateDemoLicenseRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ClientInfo ClientInfo;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CreateDemoLicenseResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CreateDemoLicenseResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_LicenseInfo CreateDemoLicenseResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetSatelliteSerialKey", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetSatelliteSerialKeyRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string ProgramCode;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetSatelliteSerialKeyResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetSatelliteSerialKeyResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_SatelliteSerialKeyInfo GetSatelliteSerialKeyResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RegisterSatellite", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RegisterSatelliteRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public decimal ProjectId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string ProgramCode;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RegisterSatelliteResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RegisterSatelliteResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public long RegisterSatelliteResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "UnregisterSatellite", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class UnregisterSatelliteRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public decimal ProjectId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string ProgramCode;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "UnregisterSatelliteResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class UnregisterSatelliteResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool UnregisterSatelliteResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SatelliteSerialIsValidForRegister", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SatelliteSerialIsValidForRegisterRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string ProgramCode;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SatelliteSerialIsValidForRegisterResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SatelliteSerialIsValidForRegisterResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SatelliteSerialIsValidForRegisterResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RegisterSatelliteSerialKey", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RegisterSatelliteSerialKeyRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ProjectId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string ProgramCode;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 2)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RegisterSatelliteSerialKeyResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RegisterSatelliteSerialKeyResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public bool RegisterSatelliteSerialKeyResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjectSerialKey", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectSerialKeyRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int ProjectId;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetProjectSerialKeyResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetProjectSerialKeyResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_SatelliteSerialKeyInfo[] GetProjectSerialKeyResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetTrainingSatellites", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetTrainingSatellitesRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetTrainingSatellitesResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetTrainingSatellitesResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_SatelliteInfo[] GetTrainingSatellitesResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CreateTrainingProject", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CreateTrainingProjectRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int TrainingProjectId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "CreateTrainingProjectResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class CreateTrainingProjectResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int CreateTrainingProjectResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetObtenerVersion", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetObtenerVersionRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetObtenerVersionResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetObtenerVersionResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public DataTable GetObtenerVersionResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetVersionByLicenseAndProject", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetVersionByLicenseAndProjectRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string License;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string Project;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetVersionByLicenseAndProjectResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetVersionByLicenseAndProjectResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public DataTable GetVersionByLicenseAndProjectResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetObtenerUrlDescarga", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetObtenerUrlDescargaRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string Version_Solicitada;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetObtenerUrlDescargaResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetObtenerUrlDescargaResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string GetObtenerUrlDescargaResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetFoliosLicense", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetFoliosLicenseRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string License;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetFoliosLicenseResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetFoliosLicenseResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int GetFoliosLicenseResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SetFoliosLicense", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SetFoliosLicenseRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_FoliosControlInfo Movimiento;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SetFoliosLicenseResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SetFoliosLicenseResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SetFoliosLicenseResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetFoliosDescargados", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetFoliosDescargadosRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int IdLicencia;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public int IdProyecto;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetFoliosDescargadosResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetFoliosDescargadosResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public DataTable GetFoliosDescargadosResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SaveInfoCambioCFDI33", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SaveInfoCambioCFDI33Request
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string paramsString;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "SaveInfoCambioCFDI33Response", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class SaveInfoCambioCFDI33Response
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public int SaveInfoCambioCFDI33Result;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetTellMeProjects", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetTellMeProjectsRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public string SerialKey;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "GetTellMeProjectsResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class GetTellMeProjectsResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public CLS_ProjectTellMeInfo[] GetTellMeProjectsResult;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RegisterTellMe", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RegisterTellMeRequest
	{
		[MessageHeader(Namespace = "http://tempuri.org/")]
		public AuthSoapHd AuthSoapHd;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public decimal ProjectId;

		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 1)]
		public string URL;
	}

	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[MessageContract(WrapperName = "RegisterTellMeResponse", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
	public partial class RegisterTellMeResponse
	{
		[MessageBodyMember(Namespace = "http://tempuri.org/", Order = 0)]
		public long RegisterTellMeResult;
	}
}
