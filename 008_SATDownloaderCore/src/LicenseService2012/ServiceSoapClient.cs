using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace SATDownloaderCore.LicenseService2012
{
	[DebuggerStepThrough]
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	public class ServiceSoapClient : ClientBase<ServiceSoap>, ServiceSoap
	{
		public ServiceSoapClient()
		{
		}

		public ServiceSoapClient(string endpointConfigurationName)
			: base(endpointConfigurationName)
		{
		}

		public ServiceSoapClient(string endpointConfigurationName, string remoteAddress)
			: base(endpointConfigurationName, remoteAddress)
		{
		}

		public ServiceSoapClient(string endpointConfigurationName, EndpointAddress remoteAddress)
			: base(endpointConfigurationName, remoteAddress)
		{
		}

		public ServiceSoapClient(Binding binding, EndpointAddress remoteAddress)
			: base(binding, remoteAddress)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		HelloWorldResponse ServiceSoap.HelloWorld(HelloWorldRequest request)
		{
			return base.Channel.HelloWorld(request);
		}

		public string HelloWorld(AuthSoapHd AuthSoapHd)
		{
			HelloWorldRequest helloWorldRequest = new HelloWorldRequest();
			helloWorldRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).HelloWorld(helloWorldRequest).HelloWorldResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<HelloWorldResponse> ServiceSoap.HelloWorldAsync(HelloWorldRequest request)
		{
			return base.Channel.HelloWorldAsync(request);
		}

		public Task<HelloWorldResponse> HelloWorldAsync(AuthSoapHd AuthSoapHd)
		{
			HelloWorldRequest helloWorldRequest = new HelloWorldRequest();
			helloWorldRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).HelloWorldAsync(helloWorldRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetLicenseOwnerResponse ServiceSoap.GetLicenseOwner(GetLicenseOwnerRequest request)
		{
			return base.Channel.GetLicenseOwner(request);
		}

		public CLS_ClientInfo GetLicenseOwner(AuthSoapHd AuthSoapHd, int LicenseId)
		{
			GetLicenseOwnerRequest getLicenseOwnerRequest = new GetLicenseOwnerRequest();
			getLicenseOwnerRequest.AuthSoapHd = AuthSoapHd;
			getLicenseOwnerRequest.LicenseId = LicenseId;
			return ((ServiceSoap)this).GetLicenseOwner(getLicenseOwnerRequest).GetLicenseOwnerResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetLicenseOwnerResponse> ServiceSoap.GetLicenseOwnerAsync(GetLicenseOwnerRequest request)
		{
			return base.Channel.GetLicenseOwnerAsync(request);
		}

		public Task<GetLicenseOwnerResponse> GetLicenseOwnerAsync(AuthSoapHd AuthSoapHd, int LicenseId)
		{
			GetLicenseOwnerRequest getLicenseOwnerRequest = new GetLicenseOwnerRequest();
			getLicenseOwnerRequest.AuthSoapHd = AuthSoapHd;
			getLicenseOwnerRequest.LicenseId = LicenseId;
			return ((ServiceSoap)this).GetLicenseOwnerAsync(getLicenseOwnerRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		CreateProjectResponse ServiceSoap.CreateProject(CreateProjectRequest request)
		{
			return base.Channel.CreateProject(request);
		}

		public int CreateProject(AuthSoapHd AuthSoapHd, CLS_ProjectInfo ProjectInfo)
		{
			CreateProjectRequest createProjectRequest = new CreateProjectRequest();
			createProjectRequest.AuthSoapHd = AuthSoapHd;
			createProjectRequest.ProjectInfo = ProjectInfo;
			return ((ServiceSoap)this).CreateProject(createProjectRequest).CreateProjectResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<CreateProjectResponse> ServiceSoap.CreateProjectAsync(CreateProjectRequest request)
		{
			return base.Channel.CreateProjectAsync(request);
		}

		public Task<CreateProjectResponse> CreateProjectAsync(AuthSoapHd AuthSoapHd, CLS_ProjectInfo ProjectInfo)
		{
			CreateProjectRequest createProjectRequest = new CreateProjectRequest();
			createProjectRequest.AuthSoapHd = AuthSoapHd;
			createProjectRequest.ProjectInfo = ProjectInfo;
			return ((ServiceSoap)this).CreateProjectAsync(createProjectRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		UpdateProjectVersionResponse ServiceSoap.UpdateProjectVersion(UpdateProjectVersionRequest request)
		{
			return base.Channel.UpdateProjectVersion(request);
		}

		public bool UpdateProjectVersion(AuthSoapHd AuthSoapHd, int ProjectId, string ProductVersion)
		{
			UpdateProjectVersionRequest updateProjectVersionRequest = new UpdateProjectVersionRequest();
			updateProjectVersionRequest.AuthSoapHd = AuthSoapHd;
			updateProjectVersionRequest.ProjectId = ProjectId;
			updateProjectVersionRequest.ProductVersion = ProductVersion;
			return ((ServiceSoap)this).UpdateProjectVersion(updateProjectVersionRequest).UpdateProjectVersionResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<UpdateProjectVersionResponse> ServiceSoap.UpdateProjectVersionAsync(UpdateProjectVersionRequest request)
		{
			return base.Channel.UpdateProjectVersionAsync(request);
		}

		public Task<UpdateProjectVersionResponse> UpdateProjectVersionAsync(AuthSoapHd AuthSoapHd, int ProjectId, string ProductVersion)
		{
			UpdateProjectVersionRequest updateProjectVersionRequest = new UpdateProjectVersionRequest();
			updateProjectVersionRequest.AuthSoapHd = AuthSoapHd;
			updateProjectVersionRequest.ProjectId = ProjectId;
			updateProjectVersionRequest.ProductVersion = ProductVersion;
			return ((ServiceSoap)this).UpdateProjectVersionAsync(updateProjectVersionRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetProjectsResponse ServiceSoap.GetProjects(GetProjectsRequest request)
		{
			return base.Channel.GetProjects(request);
		}

		public CLS_ProjectInfo[] GetProjects(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			GetProjectsRequest getProjectsRequest = new GetProjectsRequest();
			getProjectsRequest.AuthSoapHd = AuthSoapHd;
			getProjectsRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetProjects(getProjectsRequest).GetProjectsResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetProjectsResponse> ServiceSoap.GetProjectsAsync(GetProjectsRequest request)
		{
			return base.Channel.GetProjectsAsync(request);
		}

		public Task<GetProjectsResponse> GetProjectsAsync(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			GetProjectsRequest getProjectsRequest = new GetProjectsRequest();
			getProjectsRequest.AuthSoapHd = AuthSoapHd;
			getProjectsRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetProjectsAsync(getProjectsRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetLicenseResponse ServiceSoap.GetLicense(GetLicenseRequest request)
		{
			return base.Channel.GetLicense(request);
		}

		public CLS_LicenseInfo GetLicense(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			GetLicenseRequest getLicenseRequest = new GetLicenseRequest();
			getLicenseRequest.AuthSoapHd = AuthSoapHd;
			getLicenseRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetLicense(getLicenseRequest).GetLicenseResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetLicenseResponse> ServiceSoap.GetLicenseAsync(GetLicenseRequest request)
		{
			return base.Channel.GetLicenseAsync(request);
		}

		public Task<GetLicenseResponse> GetLicenseAsync(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			GetLicenseRequest getLicenseRequest = new GetLicenseRequest();
			getLicenseRequest.AuthSoapHd = AuthSoapHd;
			getLicenseRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetLicenseAsync(getLicenseRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		CanCreateNewProjectResponse ServiceSoap.CanCreateNewProject(CanCreateNewProjectRequest request)
		{
			return base.Channel.CanCreateNewProject(request);
		}

		public bool CanCreateNewProject(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			CanCreateNewProjectRequest canCreateNewProjectRequest = new CanCreateNewProjectRequest();
			canCreateNewProjectRequest.AuthSoapHd = AuthSoapHd;
			canCreateNewProjectRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).CanCreateNewProject(canCreateNewProjectRequest).CanCreateNewProjectResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<CanCreateNewProjectResponse> ServiceSoap.CanCreateNewProjectAsync(CanCreateNewProjectRequest request)
		{
			return base.Channel.CanCreateNewProjectAsync(request);
		}

		public Task<CanCreateNewProjectResponse> CanCreateNewProjectAsync(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			CanCreateNewProjectRequest canCreateNewProjectRequest = new CanCreateNewProjectRequest();
			canCreateNewProjectRequest.AuthSoapHd = AuthSoapHd;
			canCreateNewProjectRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).CanCreateNewProjectAsync(canCreateNewProjectRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		VerifyLicenseExpirationResponse ServiceSoap.VerifyLicenseExpiration(VerifyLicenseExpirationRequest request)
		{
			return base.Channel.VerifyLicenseExpiration(request);
		}

		public string VerifyLicenseExpiration(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			VerifyLicenseExpirationRequest verifyLicenseExpirationRequest = new VerifyLicenseExpirationRequest();
			verifyLicenseExpirationRequest.AuthSoapHd = AuthSoapHd;
			verifyLicenseExpirationRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).VerifyLicenseExpiration(verifyLicenseExpirationRequest).VerifyLicenseExpirationResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<VerifyLicenseExpirationResponse> ServiceSoap.VerifyLicenseExpirationAsync(VerifyLicenseExpirationRequest request)
		{
			return base.Channel.VerifyLicenseExpirationAsync(request);
		}

		public Task<VerifyLicenseExpirationResponse> VerifyLicenseExpirationAsync(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			VerifyLicenseExpirationRequest verifyLicenseExpirationRequest = new VerifyLicenseExpirationRequest();
			verifyLicenseExpirationRequest.AuthSoapHd = AuthSoapHd;
			verifyLicenseExpirationRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).VerifyLicenseExpirationAsync(verifyLicenseExpirationRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		SaveSecurityInfoResponse ServiceSoap.SaveSecurityInfo(SaveSecurityInfoRequest request)
		{
			return base.Channel.SaveSecurityInfo(request);
		}

		public bool SaveSecurityInfo(AuthSoapHd AuthSoapHd, int LicenseId, string SecurityCode, string Email, string SecretQuestion, string SecretAnswer)
		{
			SaveSecurityInfoRequest saveSecurityInfoRequest = new SaveSecurityInfoRequest();
			saveSecurityInfoRequest.AuthSoapHd = AuthSoapHd;
			saveSecurityInfoRequest.LicenseId = LicenseId;
			saveSecurityInfoRequest.SecurityCode = SecurityCode;
			saveSecurityInfoRequest.Email = Email;
			saveSecurityInfoRequest.SecretQuestion = SecretQuestion;
			saveSecurityInfoRequest.SecretAnswer = SecretAnswer;
			return ((ServiceSoap)this).SaveSecurityInfo(saveSecurityInfoRequest).SaveSecurityInfoResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<SaveSecurityInfoResponse> ServiceSoap.SaveSecurityInfoAsync(SaveSecurityInfoRequest request)
		{
			return base.Channel.SaveSecurityInfoAsync(request);
		}

		public Task<SaveSecurityInfoResponse> SaveSecurityInfoAsync(AuthSoapHd AuthSoapHd, int LicenseId, string SecurityCode, string Email, string SecretQuestion, string SecretAnswer)
		{
			SaveSecurityInfoRequest saveSecurityInfoRequest = new SaveSecurityInfoRequest();
			saveSecurityInfoRequest.AuthSoapHd = AuthSoapHd;
			saveSecurityInfoRequest.LicenseId = LicenseId;
			saveSecurityInfoRequest.SecurityCode = SecurityCode;
			saveSecurityInfoRequest.Email = Email;
			saveSecurityInfoRequest.SecretQuestion = SecretQuestion;
			saveSecurityInfoRequest.SecretAnswer = SecretAnswer;
			return ((ServiceSoap)this).SaveSecurityInfoAsync(saveSecurityInfoRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		RecoverSecurityCodeResponse ServiceSoap.RecoverSecurityCode(RecoverSecurityCodeRequest request)
		{
			return base.Channel.RecoverSecurityCode(request);
		}

		public bool RecoverSecurityCode(AuthSoapHd AuthSoapHd, int LicenseId)
		{
			RecoverSecurityCodeRequest recoverSecurityCodeRequest = new RecoverSecurityCodeRequest();
			recoverSecurityCodeRequest.AuthSoapHd = AuthSoapHd;
			recoverSecurityCodeRequest.LicenseId = LicenseId;
			return ((ServiceSoap)this).RecoverSecurityCode(recoverSecurityCodeRequest).RecoverSecurityCodeResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<RecoverSecurityCodeResponse> ServiceSoap.RecoverSecurityCodeAsync(RecoverSecurityCodeRequest request)
		{
			return base.Channel.RecoverSecurityCodeAsync(request);
		}

		public Task<RecoverSecurityCodeResponse> RecoverSecurityCodeAsync(AuthSoapHd AuthSoapHd, int LicenseId)
		{
			RecoverSecurityCodeRequest recoverSecurityCodeRequest = new RecoverSecurityCodeRequest();
			recoverSecurityCodeRequest.AuthSoapHd = AuthSoapHd;
			recoverSecurityCodeRequest.LicenseId = LicenseId;
			return ((ServiceSoap)this).RecoverSecurityCodeAsync(recoverSecurityCodeRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetMinetraConnectionInfoResponse ServiceSoap.GetMinetraConnectionInfo(GetMinetraConnectionInfoRequest request)
		{
			return base.Channel.GetMinetraConnectionInfo(request);
		}

		public CLS_ServerInfo GetMinetraConnectionInfo(AuthSoapHd AuthSoapHd)
		{
			GetMinetraConnectionInfoRequest getMinetraConnectionInfoRequest = new GetMinetraConnectionInfoRequest();
			getMinetraConnectionInfoRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).GetMinetraConnectionInfo(getMinetraConnectionInfoRequest).GetMinetraConnectionInfoResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetMinetraConnectionInfoResponse> ServiceSoap.GetMinetraConnectionInfoAsync(GetMinetraConnectionInfoRequest request)
		{
			return base.Channel.GetMinetraConnectionInfoAsync(request);
		}

		public Task<GetMinetraConnectionInfoResponse> GetMinetraConnectionInfoAsync(AuthSoapHd AuthSoapHd)
		{
			GetMinetraConnectionInfoRequest getMinetraConnectionInfoRequest = new GetMinetraConnectionInfoRequest();
			getMinetraConnectionInfoRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).GetMinetraConnectionInfoAsync(getMinetraConnectionInfoRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetDatabaseUseResponse ServiceSoap.GetDatabaseUse(GetDatabaseUseRequest request)
		{
			return base.Channel.GetDatabaseUse(request);
		}

		public int GetDatabaseUse(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			GetDatabaseUseRequest getDatabaseUseRequest = new GetDatabaseUseRequest();
			getDatabaseUseRequest.AuthSoapHd = AuthSoapHd;
			getDatabaseUseRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).GetDatabaseUse(getDatabaseUseRequest).GetDatabaseUseResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetDatabaseUseResponse> ServiceSoap.GetDatabaseUseAsync(GetDatabaseUseRequest request)
		{
			return base.Channel.GetDatabaseUseAsync(request);
		}

		public Task<GetDatabaseUseResponse> GetDatabaseUseAsync(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			GetDatabaseUseRequest getDatabaseUseRequest = new GetDatabaseUseRequest();
			getDatabaseUseRequest.AuthSoapHd = AuthSoapHd;
			getDatabaseUseRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).GetDatabaseUseAsync(getDatabaseUseRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		DeleteProjectResponse ServiceSoap.DeleteProject(DeleteProjectRequest request)
		{
			return base.Channel.DeleteProject(request);
		}

		public bool DeleteProject(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			DeleteProjectRequest deleteProjectRequest = new DeleteProjectRequest();
			deleteProjectRequest.AuthSoapHd = AuthSoapHd;
			deleteProjectRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).DeleteProject(deleteProjectRequest).DeleteProjectResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<DeleteProjectResponse> ServiceSoap.DeleteProjectAsync(DeleteProjectRequest request)
		{
			return base.Channel.DeleteProjectAsync(request);
		}

		public Task<DeleteProjectResponse> DeleteProjectAsync(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			DeleteProjectRequest deleteProjectRequest = new DeleteProjectRequest();
			deleteProjectRequest.AuthSoapHd = AuthSoapHd;
			deleteProjectRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).DeleteProjectAsync(deleteProjectRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetProjectResponse ServiceSoap.GetProject(GetProjectRequest request)
		{
			return base.Channel.GetProject(request);
		}

		public CLS_ProjectInfo GetProject(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			GetProjectRequest getProjectRequest = new GetProjectRequest();
			getProjectRequest.AuthSoapHd = AuthSoapHd;
			getProjectRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).GetProject(getProjectRequest).GetProjectResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetProjectResponse> ServiceSoap.GetProjectAsync(GetProjectRequest request)
		{
			return base.Channel.GetProjectAsync(request);
		}

		public Task<GetProjectResponse> GetProjectAsync(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			GetProjectRequest getProjectRequest = new GetProjectRequest();
			getProjectRequest.AuthSoapHd = AuthSoapHd;
			getProjectRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).GetProjectAsync(getProjectRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetProjectByCodeResponse ServiceSoap.GetProjectByCode(GetProjectByCodeRequest request)
		{
			return base.Channel.GetProjectByCode(request);
		}

		public CLS_ProjectInfo GetProjectByCode(AuthSoapHd AuthSoapHd, string SerialKey, string ProjectCode)
		{
			GetProjectByCodeRequest getProjectByCodeRequest = new GetProjectByCodeRequest();
			getProjectByCodeRequest.AuthSoapHd = AuthSoapHd;
			getProjectByCodeRequest.SerialKey = SerialKey;
			getProjectByCodeRequest.ProjectCode = ProjectCode;
			return ((ServiceSoap)this).GetProjectByCode(getProjectByCodeRequest).GetProjectByCodeResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetProjectByCodeResponse> ServiceSoap.GetProjectByCodeAsync(GetProjectByCodeRequest request)
		{
			return base.Channel.GetProjectByCodeAsync(request);
		}

		public Task<GetProjectByCodeResponse> GetProjectByCodeAsync(AuthSoapHd AuthSoapHd, string SerialKey, string ProjectCode)
		{
			GetProjectByCodeRequest getProjectByCodeRequest = new GetProjectByCodeRequest();
			getProjectByCodeRequest.AuthSoapHd = AuthSoapHd;
			getProjectByCodeRequest.SerialKey = SerialKey;
			getProjectByCodeRequest.ProjectCode = ProjectCode;
			return ((ServiceSoap)this).GetProjectByCodeAsync(getProjectByCodeRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		LoadBlacklistResponse ServiceSoap.LoadBlacklist(LoadBlacklistRequest request)
		{
			return base.Channel.LoadBlacklist(request);
		}

		public int LoadBlacklist(AuthSoapHd AuthSoapHd)
		{
			LoadBlacklistRequest loadBlacklistRequest = new LoadBlacklistRequest();
			loadBlacklistRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).LoadBlacklist(loadBlacklistRequest).LoadBlacklistResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<LoadBlacklistResponse> ServiceSoap.LoadBlacklistAsync(LoadBlacklistRequest request)
		{
			return base.Channel.LoadBlacklistAsync(request);
		}

		public Task<LoadBlacklistResponse> LoadBlacklistAsync(AuthSoapHd AuthSoapHd)
		{
			LoadBlacklistRequest loadBlacklistRequest = new LoadBlacklistRequest();
			loadBlacklistRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).LoadBlacklistAsync(loadBlacklistRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		LoadBlacklistIndividualResponse ServiceSoap.LoadBlacklistIndividual(LoadBlacklistIndividualRequest request)
		{
			return base.Channel.LoadBlacklistIndividual(request);
		}

		public int LoadBlacklistIndividual(AuthSoapHd AuthSoapHd)
		{
			LoadBlacklistIndividualRequest loadBlacklistIndividualRequest = new LoadBlacklistIndividualRequest();
			loadBlacklistIndividualRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).LoadBlacklistIndividual(loadBlacklistIndividualRequest).LoadBlacklistIndividualResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<LoadBlacklistIndividualResponse> ServiceSoap.LoadBlacklistIndividualAsync(LoadBlacklistIndividualRequest request)
		{
			return base.Channel.LoadBlacklistIndividualAsync(request);
		}

		public Task<LoadBlacklistIndividualResponse> LoadBlacklistIndividualAsync(AuthSoapHd AuthSoapHd)
		{
			LoadBlacklistIndividualRequest loadBlacklistIndividualRequest = new LoadBlacklistIndividualRequest();
			loadBlacklistIndividualRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).LoadBlacklistIndividualAsync(loadBlacklistIndividualRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		ExistsRFCResponse ServiceSoap.ExistsRFC(ExistsRFCRequest request)
		{
			return base.Channel.ExistsRFC(request);
		}

		public int ExistsRFC(AuthSoapHd AuthSoapHd, string RFC)
		{
			ExistsRFCRequest existsRFCRequest = new ExistsRFCRequest();
			existsRFCRequest.AuthSoapHd = AuthSoapHd;
			existsRFCRequest.RFC = RFC;
			return ((ServiceSoap)this).ExistsRFC(existsRFCRequest).ExistsRFCResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<ExistsRFCResponse> ServiceSoap.ExistsRFCAsync(ExistsRFCRequest request)
		{
			return base.Channel.ExistsRFCAsync(request);
		}

		public Task<ExistsRFCResponse> ExistsRFCAsync(AuthSoapHd AuthSoapHd, string RFC)
		{
			ExistsRFCRequest existsRFCRequest = new ExistsRFCRequest();
			existsRFCRequest.AuthSoapHd = AuthSoapHd;
			existsRFCRequest.RFC = RFC;
			return ((ServiceSoap)this).ExistsRFCAsync(existsRFCRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		ListasRFCResponse ServiceSoap.ListasRFC(ListasRFCRequest request)
		{
			return base.Channel.ListasRFC(request);
		}

		public string[] ListasRFC(AuthSoapHd AuthSoapHd, string RFC)
		{
			ListasRFCRequest listasRFCRequest = new ListasRFCRequest();
			listasRFCRequest.AuthSoapHd = AuthSoapHd;
			listasRFCRequest.RFC = RFC;
			return ((ServiceSoap)this).ListasRFC(listasRFCRequest).ListasRFCResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<ListasRFCResponse> ServiceSoap.ListasRFCAsync(ListasRFCRequest request)
		{
			return base.Channel.ListasRFCAsync(request);
		}

		public Task<ListasRFCResponse> ListasRFCAsync(AuthSoapHd AuthSoapHd, string RFC)
		{
			ListasRFCRequest listasRFCRequest = new ListasRFCRequest();
			listasRFCRequest.AuthSoapHd = AuthSoapHd;
			listasRFCRequest.RFC = RFC;
			return ((ServiceSoap)this).ListasRFCAsync(listasRFCRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		CreateDemoLicenseResponse ServiceSoap.CreateDemoLicense(CreateDemoLicenseRequest request)
		{
			return base.Channel.CreateDemoLicense(request);
		}

		public CLS_LicenseInfo CreateDemoLicense(AuthSoapHd AuthSoapHd, CLS_ClientInfo ClientInfo)
		{
			CreateDemoLicenseRequest createDemoLicenseRequest = new CreateDemoLicenseRequest();
			createDemoLicenseRequest.AuthSoapHd = AuthSoapHd;
			createDemoLicenseRequest.ClientInfo = ClientInfo;
			return ((ServiceSoap)this).CreateDemoLicense(createDemoLicenseRequest).CreateDemoLicenseResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<CreateDemoLicenseResponse> ServiceSoap.CreateDemoLicenseAsync(CreateDemoLicenseRequest request)
		{
			return base.Channel.CreateDemoLicenseAsync(request);
		}

		public Task<CreateDemoLicenseResponse> CreateDemoLicenseAsync(AuthSoapHd AuthSoapHd, CLS_ClientInfo ClientInfo)
		{
			CreateDemoLicenseRequest createDemoLicenseRequest = new CreateDemoLicenseRequest();
			createDemoLicenseRequest.AuthSoapHd = AuthSoapHd;
			createDemoLicenseRequest.ClientInfo = ClientInfo;
			return ((ServiceSoap)this).CreateDemoLicenseAsync(createDemoLicenseRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetSatelliteSerialKeyResponse ServiceSoap.GetSatelliteSerialKey(GetSatelliteSerialKeyRequest request)
		{
			return base.Channel.GetSatelliteSerialKey(request);
		}

		public CLS_SatelliteSerialKeyInfo GetSatelliteSerialKey(AuthSoapHd AuthSoapHd, string ProgramCode, string SerialKey)
		{
			GetSatelliteSerialKeyRequest getSatelliteSerialKeyRequest = new GetSatelliteSerialKeyRequest();
			getSatelliteSerialKeyRequest.AuthSoapHd = AuthSoapHd;
			getSatelliteSerialKeyRequest.ProgramCode = ProgramCode;
			getSatelliteSerialKeyRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetSatelliteSerialKey(getSatelliteSerialKeyRequest).GetSatelliteSerialKeyResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetSatelliteSerialKeyResponse> ServiceSoap.GetSatelliteSerialKeyAsync(GetSatelliteSerialKeyRequest request)
		{
			return base.Channel.GetSatelliteSerialKeyAsync(request);
		}

		public Task<GetSatelliteSerialKeyResponse> GetSatelliteSerialKeyAsync(AuthSoapHd AuthSoapHd, string ProgramCode, string SerialKey)
		{
			GetSatelliteSerialKeyRequest getSatelliteSerialKeyRequest = new GetSatelliteSerialKeyRequest();
			getSatelliteSerialKeyRequest.AuthSoapHd = AuthSoapHd;
			getSatelliteSerialKeyRequest.ProgramCode = ProgramCode;
			getSatelliteSerialKeyRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetSatelliteSerialKeyAsync(getSatelliteSerialKeyRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		RegisterSatelliteResponse ServiceSoap.RegisterSatellite(RegisterSatelliteRequest request)
		{
			return base.Channel.RegisterSatellite(request);
		}

		public long RegisterSatellite(AuthSoapHd AuthSoapHd, decimal ProjectId, string ProgramCode)
		{
			RegisterSatelliteRequest registerSatelliteRequest = new RegisterSatelliteRequest();
			registerSatelliteRequest.AuthSoapHd = AuthSoapHd;
			registerSatelliteRequest.ProjectId = ProjectId;
			registerSatelliteRequest.ProgramCode = ProgramCode;
			return ((ServiceSoap)this).RegisterSatellite(registerSatelliteRequest).RegisterSatelliteResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<RegisterSatelliteResponse> ServiceSoap.RegisterSatelliteAsync(RegisterSatelliteRequest request)
		{
			return base.Channel.RegisterSatelliteAsync(request);
		}

		public Task<RegisterSatelliteResponse> RegisterSatelliteAsync(AuthSoapHd AuthSoapHd, decimal ProjectId, string ProgramCode)
		{
			RegisterSatelliteRequest registerSatelliteRequest = new RegisterSatelliteRequest();
			registerSatelliteRequest.AuthSoapHd = AuthSoapHd;
			registerSatelliteRequest.ProjectId = ProjectId;
			registerSatelliteRequest.ProgramCode = ProgramCode;
			return ((ServiceSoap)this).RegisterSatelliteAsync(registerSatelliteRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		UnregisterSatelliteResponse ServiceSoap.UnregisterSatellite(UnregisterSatelliteRequest request)
		{
			return base.Channel.UnregisterSatellite(request);
		}

		public bool UnregisterSatellite(AuthSoapHd AuthSoapHd, decimal ProjectId, string ProgramCode)
		{
			UnregisterSatelliteRequest unregisterSatelliteRequest = new UnregisterSatelliteRequest();
			unregisterSatelliteRequest.AuthSoapHd = AuthSoapHd;
			unregisterSatelliteRequest.ProjectId = ProjectId;
			unregisterSatelliteRequest.ProgramCode = ProgramCode;
			return ((ServiceSoap)this).UnregisterSatellite(unregisterSatelliteRequest).UnregisterSatelliteResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<UnregisterSatelliteResponse> ServiceSoap.UnregisterSatelliteAsync(UnregisterSatelliteRequest request)
		{
			return base.Channel.UnregisterSatelliteAsync(request);
		}

		public Task<UnregisterSatelliteResponse> UnregisterSatelliteAsync(AuthSoapHd AuthSoapHd, decimal ProjectId, string ProgramCode)
		{
			UnregisterSatelliteRequest unregisterSatelliteRequest = new UnregisterSatelliteRequest();
			unregisterSatelliteRequest.AuthSoapHd = AuthSoapHd;
			unregisterSatelliteRequest.ProjectId = ProjectId;
			unregisterSatelliteRequest.ProgramCode = ProgramCode;
			return ((ServiceSoap)this).UnregisterSatelliteAsync(unregisterSatelliteRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		SatelliteSerialIsValidForRegisterResponse ServiceSoap.SatelliteSerialIsValidForRegister(SatelliteSerialIsValidForRegisterRequest request)
		{
			return base.Channel.SatelliteSerialIsValidForRegister(request);
		}

		public string SatelliteSerialIsValidForRegister(AuthSoapHd AuthSoapHd, string ProgramCode, string SerialKey)
		{
			SatelliteSerialIsValidForRegisterRequest satelliteSerialIsValidForRegisterRequest = new SatelliteSerialIsValidForRegisterRequest();
			satelliteSerialIsValidForRegisterRequest.AuthSoapHd = AuthSoapHd;
			satelliteSerialIsValidForRegisterRequest.ProgramCode = ProgramCode;
			satelliteSerialIsValidForRegisterRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).SatelliteSerialIsValidForRegister(satelliteSerialIsValidForRegisterRequest).SatelliteSerialIsValidForRegisterResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<SatelliteSerialIsValidForRegisterResponse> ServiceSoap.SatelliteSerialIsValidForRegisterAsync(SatelliteSerialIsValidForRegisterRequest request)
		{
			return base.Channel.SatelliteSerialIsValidForRegisterAsync(request);
		}

		public Task<SatelliteSerialIsValidForRegisterResponse> SatelliteSerialIsValidForRegisterAsync(AuthSoapHd AuthSoapHd, string ProgramCode, string SerialKey)
		{
			SatelliteSerialIsValidForRegisterRequest satelliteSerialIsValidForRegisterRequest = new SatelliteSerialIsValidForRegisterRequest();
			satelliteSerialIsValidForRegisterRequest.AuthSoapHd = AuthSoapHd;
			satelliteSerialIsValidForRegisterRequest.ProgramCode = ProgramCode;
			satelliteSerialIsValidForRegisterRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).SatelliteSerialIsValidForRegisterAsync(satelliteSerialIsValidForRegisterRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		RegisterSatelliteSerialKeyResponse ServiceSoap.RegisterSatelliteSerialKey(RegisterSatelliteSerialKeyRequest request)
		{
			return base.Channel.RegisterSatelliteSerialKey(request);
		}

		public bool RegisterSatelliteSerialKey(AuthSoapHd AuthSoapHd, int ProjectId, string ProgramCode, string SerialKey)
		{
			RegisterSatelliteSerialKeyRequest registerSatelliteSerialKeyRequest = new RegisterSatelliteSerialKeyRequest();
			registerSatelliteSerialKeyRequest.AuthSoapHd = AuthSoapHd;
			registerSatelliteSerialKeyRequest.ProjectId = ProjectId;
			registerSatelliteSerialKeyRequest.ProgramCode = ProgramCode;
			registerSatelliteSerialKeyRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).RegisterSatelliteSerialKey(registerSatelliteSerialKeyRequest).RegisterSatelliteSerialKeyResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<RegisterSatelliteSerialKeyResponse> ServiceSoap.RegisterSatelliteSerialKeyAsync(RegisterSatelliteSerialKeyRequest request)
		{
			return base.Channel.RegisterSatelliteSerialKeyAsync(request);
		}

		public Task<RegisterSatelliteSerialKeyResponse> RegisterSatelliteSerialKeyAsync(AuthSoapHd AuthSoapHd, int ProjectId, string ProgramCode, string SerialKey)
		{
			RegisterSatelliteSerialKeyRequest registerSatelliteSerialKeyRequest = new RegisterSatelliteSerialKeyRequest();
			registerSatelliteSerialKeyRequest.AuthSoapHd = AuthSoapHd;
			registerSatelliteSerialKeyRequest.ProjectId = ProjectId;
			registerSatelliteSerialKeyRequest.ProgramCode = ProgramCode;
			registerSatelliteSerialKeyRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).RegisterSatelliteSerialKeyAsync(registerSatelliteSerialKeyRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetProjectSerialKeyResponse ServiceSoap.GetProjectSerialKey(GetProjectSerialKeyRequest request)
		{
			return base.Channel.GetProjectSerialKey(request);
		}

		public CLS_SatelliteSerialKeyInfo[] GetProjectSerialKey(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			GetProjectSerialKeyRequest getProjectSerialKeyRequest = new GetProjectSerialKeyRequest();
			getProjectSerialKeyRequest.AuthSoapHd = AuthSoapHd;
			getProjectSerialKeyRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).GetProjectSerialKey(getProjectSerialKeyRequest).GetProjectSerialKeyResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetProjectSerialKeyResponse> ServiceSoap.GetProjectSerialKeyAsync(GetProjectSerialKeyRequest request)
		{
			return base.Channel.GetProjectSerialKeyAsync(request);
		}

		public Task<GetProjectSerialKeyResponse> GetProjectSerialKeyAsync(AuthSoapHd AuthSoapHd, int ProjectId)
		{
			GetProjectSerialKeyRequest getProjectSerialKeyRequest = new GetProjectSerialKeyRequest();
			getProjectSerialKeyRequest.AuthSoapHd = AuthSoapHd;
			getProjectSerialKeyRequest.ProjectId = ProjectId;
			return ((ServiceSoap)this).GetProjectSerialKeyAsync(getProjectSerialKeyRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetTrainingSatellitesResponse ServiceSoap.GetTrainingSatellites(GetTrainingSatellitesRequest request)
		{
			return base.Channel.GetTrainingSatellites(request);
		}

		public CLS_SatelliteInfo[] GetTrainingSatellites(AuthSoapHd AuthSoapHd)
		{
			GetTrainingSatellitesRequest getTrainingSatellitesRequest = new GetTrainingSatellitesRequest();
			getTrainingSatellitesRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).GetTrainingSatellites(getTrainingSatellitesRequest).GetTrainingSatellitesResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetTrainingSatellitesResponse> ServiceSoap.GetTrainingSatellitesAsync(GetTrainingSatellitesRequest request)
		{
			return base.Channel.GetTrainingSatellitesAsync(request);
		}

		public Task<GetTrainingSatellitesResponse> GetTrainingSatellitesAsync(AuthSoapHd AuthSoapHd)
		{
			GetTrainingSatellitesRequest getTrainingSatellitesRequest = new GetTrainingSatellitesRequest();
			getTrainingSatellitesRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).GetTrainingSatellitesAsync(getTrainingSatellitesRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		CreateTrainingProjectResponse ServiceSoap.CreateTrainingProject(CreateTrainingProjectRequest request)
		{
			return base.Channel.CreateTrainingProject(request);
		}

		public int CreateTrainingProject(AuthSoapHd AuthSoapHd, int TrainingProjectId, string SerialKey)
		{
			CreateTrainingProjectRequest createTrainingProjectRequest = new CreateTrainingProjectRequest();
			createTrainingProjectRequest.AuthSoapHd = AuthSoapHd;
			createTrainingProjectRequest.TrainingProjectId = TrainingProjectId;
			createTrainingProjectRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).CreateTrainingProject(createTrainingProjectRequest).CreateTrainingProjectResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<CreateTrainingProjectResponse> ServiceSoap.CreateTrainingProjectAsync(CreateTrainingProjectRequest request)
		{
			return base.Channel.CreateTrainingProjectAsync(request);
		}

		public Task<CreateTrainingProjectResponse> CreateTrainingProjectAsync(AuthSoapHd AuthSoapHd, int TrainingProjectId, string SerialKey)
		{
			CreateTrainingProjectRequest createTrainingProjectRequest = new CreateTrainingProjectRequest();
			createTrainingProjectRequest.AuthSoapHd = AuthSoapHd;
			createTrainingProjectRequest.TrainingProjectId = TrainingProjectId;
			createTrainingProjectRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).CreateTrainingProjectAsync(createTrainingProjectRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetObtenerVersionResponse ServiceSoap.GetObtenerVersion(GetObtenerVersionRequest request)
		{
			return base.Channel.GetObtenerVersion(request);
		}

		public DataTable GetObtenerVersion(AuthSoapHd AuthSoapHd)
		{
			GetObtenerVersionRequest getObtenerVersionRequest = new GetObtenerVersionRequest();
			getObtenerVersionRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).GetObtenerVersion(getObtenerVersionRequest).GetObtenerVersionResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetObtenerVersionResponse> ServiceSoap.GetObtenerVersionAsync(GetObtenerVersionRequest request)
		{
			return base.Channel.GetObtenerVersionAsync(request);
		}

		public Task<GetObtenerVersionResponse> GetObtenerVersionAsync(AuthSoapHd AuthSoapHd)
		{
			GetObtenerVersionRequest getObtenerVersionRequest = new GetObtenerVersionRequest();
			getObtenerVersionRequest.AuthSoapHd = AuthSoapHd;
			return ((ServiceSoap)this).GetObtenerVersionAsync(getObtenerVersionRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetVersionByLicenseAndProjectResponse ServiceSoap.GetVersionByLicenseAndProject(GetVersionByLicenseAndProjectRequest request)
		{
			return base.Channel.GetVersionByLicenseAndProject(request);
		}

		public DataTable GetVersionByLicenseAndProject(AuthSoapHd AuthSoapHd, string License, string Project)
		{
			GetVersionByLicenseAndProjectRequest getVersionByLicenseAndProjectRequest = new GetVersionByLicenseAndProjectRequest();
			getVersionByLicenseAndProjectRequest.AuthSoapHd = AuthSoapHd;
			getVersionByLicenseAndProjectRequest.License = License;
			getVersionByLicenseAndProjectRequest.Project = Project;
			return ((ServiceSoap)this).GetVersionByLicenseAndProject(getVersionByLicenseAndProjectRequest).GetVersionByLicenseAndProjectResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetVersionByLicenseAndProjectResponse> ServiceSoap.GetVersionByLicenseAndProjectAsync(GetVersionByLicenseAndProjectRequest request)
		{
			return base.Channel.GetVersionByLicenseAndProjectAsync(request);
		}

		public Task<GetVersionByLicenseAndProjectResponse> GetVersionByLicenseAndProjectAsync(AuthSoapHd AuthSoapHd, string License, string Project)
		{
			GetVersionByLicenseAndProjectRequest getVersionByLicenseAndProjectRequest = new GetVersionByLicenseAndProjectRequest();
			getVersionByLicenseAndProjectRequest.AuthSoapHd = AuthSoapHd;
			getVersionByLicenseAndProjectRequest.License = License;
			getVersionByLicenseAndProjectRequest.Project = Project;
			return ((ServiceSoap)this).GetVersionByLicenseAndProjectAsync(getVersionByLicenseAndProjectRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetObtenerUrlDescargaResponse ServiceSoap.GetObtenerUrlDescarga(GetObtenerUrlDescargaRequest request)
		{
			return base.Channel.GetObtenerUrlDescarga(request);
		}

		public string GetObtenerUrlDescarga(AuthSoapHd AuthSoapHd, string Version_Solicitada)
		{
			GetObtenerUrlDescargaRequest getObtenerUrlDescargaRequest = new GetObtenerUrlDescargaRequest();
			getObtenerUrlDescargaRequest.AuthSoapHd = AuthSoapHd;
			getObtenerUrlDescargaRequest.Version_Solicitada = Version_Solicitada;
			return ((ServiceSoap)this).GetObtenerUrlDescarga(getObtenerUrlDescargaRequest).GetObtenerUrlDescargaResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetObtenerUrlDescargaResponse> ServiceSoap.GetObtenerUrlDescargaAsync(GetObtenerUrlDescargaRequest request)
		{
			return base.Channel.GetObtenerUrlDescargaAsync(request);
		}

		public Task<GetObtenerUrlDescargaResponse> GetObtenerUrlDescargaAsync(AuthSoapHd AuthSoapHd, string Version_Solicitada)
		{
			GetObtenerUrlDescargaRequest getObtenerUrlDescargaRequest = new GetObtenerUrlDescargaRequest();
			getObtenerUrlDescargaRequest.AuthSoapHd = AuthSoapHd;
			getObtenerUrlDescargaRequest.Version_Solicitada = Version_Solicitada;
			return ((ServiceSoap)this).GetObtenerUrlDescargaAsync(getObtenerUrlDescargaRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetFoliosLicenseResponse ServiceSoap.GetFoliosLicense(GetFoliosLicenseRequest request)
		{
			return base.Channel.GetFoliosLicense(request);
		}

		public int GetFoliosLicense(AuthSoapHd AuthSoapHd, string License)
		{
			GetFoliosLicenseRequest getFoliosLicenseRequest = new GetFoliosLicenseRequest();
			getFoliosLicenseRequest.AuthSoapHd = AuthSoapHd;
			getFoliosLicenseRequest.License = License;
			return ((ServiceSoap)this).GetFoliosLicense(getFoliosLicenseRequest).GetFoliosLicenseResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetFoliosLicenseResponse> ServiceSoap.GetFoliosLicenseAsync(GetFoliosLicenseRequest request)
		{
			return base.Channel.GetFoliosLicenseAsync(request);
		}

		public Task<GetFoliosLicenseResponse> GetFoliosLicenseAsync(AuthSoapHd AuthSoapHd, string License)
		{
			GetFoliosLicenseRequest getFoliosLicenseRequest = new GetFoliosLicenseRequest();
			getFoliosLicenseRequest.AuthSoapHd = AuthSoapHd;
			getFoliosLicenseRequest.License = License;
			return ((ServiceSoap)this).GetFoliosLicenseAsync(getFoliosLicenseRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		SetFoliosLicenseResponse ServiceSoap.SetFoliosLicense(SetFoliosLicenseRequest request)
		{
			return base.Channel.SetFoliosLicense(request);
		}

		public string SetFoliosLicense(AuthSoapHd AuthSoapHd, CLS_FoliosControlInfo Movimiento)
		{
			SetFoliosLicenseRequest setFoliosLicenseRequest = new SetFoliosLicenseRequest();
			setFoliosLicenseRequest.AuthSoapHd = AuthSoapHd;
			setFoliosLicenseRequest.Movimiento = Movimiento;
			return ((ServiceSoap)this).SetFoliosLicense(setFoliosLicenseRequest).SetFoliosLicenseResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<SetFoliosLicenseResponse> ServiceSoap.SetFoliosLicenseAsync(SetFoliosLicenseRequest request)
		{
			return base.Channel.SetFoliosLicenseAsync(request);
		}

		public Task<SetFoliosLicenseResponse> SetFoliosLicenseAsync(AuthSoapHd AuthSoapHd, CLS_FoliosControlInfo Movimiento)
		{
			SetFoliosLicenseRequest setFoliosLicenseRequest = new SetFoliosLicenseRequest();
			setFoliosLicenseRequest.AuthSoapHd = AuthSoapHd;
			setFoliosLicenseRequest.Movimiento = Movimiento;
			return ((ServiceSoap)this).SetFoliosLicenseAsync(setFoliosLicenseRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetFoliosDescargadosResponse ServiceSoap.GetFoliosDescargados(GetFoliosDescargadosRequest request)
		{
			return base.Channel.GetFoliosDescargados(request);
		}

		public DataTable GetFoliosDescargados(AuthSoapHd AuthSoapHd, int IdLicencia, int IdProyecto)
		{
			GetFoliosDescargadosRequest getFoliosDescargadosRequest = new GetFoliosDescargadosRequest();
			getFoliosDescargadosRequest.AuthSoapHd = AuthSoapHd;
			getFoliosDescargadosRequest.IdLicencia = IdLicencia;
			getFoliosDescargadosRequest.IdProyecto = IdProyecto;
			return ((ServiceSoap)this).GetFoliosDescargados(getFoliosDescargadosRequest).GetFoliosDescargadosResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetFoliosDescargadosResponse> ServiceSoap.GetFoliosDescargadosAsync(GetFoliosDescargadosRequest request)
		{
			return base.Channel.GetFoliosDescargadosAsync(request);
		}

		public Task<GetFoliosDescargadosResponse> GetFoliosDescargadosAsync(AuthSoapHd AuthSoapHd, int IdLicencia, int IdProyecto)
		{
			GetFoliosDescargadosRequest getFoliosDescargadosRequest = new GetFoliosDescargadosRequest();
			getFoliosDescargadosRequest.AuthSoapHd = AuthSoapHd;
			getFoliosDescargadosRequest.IdLicencia = IdLicencia;
			getFoliosDescargadosRequest.IdProyecto = IdProyecto;
			return ((ServiceSoap)this).GetFoliosDescargadosAsync(getFoliosDescargadosRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		SaveInfoCambioCFDI33Response ServiceSoap.SaveInfoCambioCFDI33(SaveInfoCambioCFDI33Request request)
		{
			return base.Channel.SaveInfoCambioCFDI33(request);
		}

		public int SaveInfoCambioCFDI33(AuthSoapHd AuthSoapHd, string paramsString)
		{
			SaveInfoCambioCFDI33Request saveInfoCambioCFDI33Request = new SaveInfoCambioCFDI33Request();
			saveInfoCambioCFDI33Request.AuthSoapHd = AuthSoapHd;
			saveInfoCambioCFDI33Request.paramsString = paramsString;
			return ((ServiceSoap)this).SaveInfoCambioCFDI33(saveInfoCambioCFDI33Request).SaveInfoCambioCFDI33Result;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<SaveInfoCambioCFDI33Response> ServiceSoap.SaveInfoCambioCFDI33Async(SaveInfoCambioCFDI33Request request)
		{
			return base.Channel.SaveInfoCambioCFDI33Async(request);
		}

		public Task<SaveInfoCambioCFDI33Response> SaveInfoCambioCFDI33Async(AuthSoapHd AuthSoapHd, string paramsString)
		{
			SaveInfoCambioCFDI33Request saveInfoCambioCFDI33Request = new SaveInfoCambioCFDI33Request();
			saveInfoCambioCFDI33Request.AuthSoapHd = AuthSoapHd;
			saveInfoCambioCFDI33Request.paramsString = paramsString;
			return ((ServiceSoap)this).SaveInfoCambioCFDI33Async(saveInfoCambioCFDI33Request);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		GetTellMeProjectsResponse ServiceSoap.GetTellMeProjects(GetTellMeProjectsRequest request)
		{
			return base.Channel.GetTellMeProjects(request);
		}

		public CLS_ProjectTellMeInfo[] GetTellMeProjects(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			GetTellMeProjectsRequest getTellMeProjectsRequest = new GetTellMeProjectsRequest();
			getTellMeProjectsRequest.AuthSoapHd = AuthSoapHd;
			getTellMeProjectsRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetTellMeProjects(getTellMeProjectsRequest).GetTellMeProjectsResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<GetTellMeProjectsResponse> ServiceSoap.GetTellMeProjectsAsync(GetTellMeProjectsRequest request)
		{
			return base.Channel.GetTellMeProjectsAsync(request);
		}

		public Task<GetTellMeProjectsResponse> GetTellMeProjectsAsync(AuthSoapHd AuthSoapHd, string SerialKey)
		{
			GetTellMeProjectsRequest getTellMeProjectsRequest = new GetTellMeProjectsRequest();
			getTellMeProjectsRequest.AuthSoapHd = AuthSoapHd;
			getTellMeProjectsRequest.SerialKey = SerialKey;
			return ((ServiceSoap)this).GetTellMeProjectsAsync(getTellMeProjectsRequest);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		RegisterTellMeResponse ServiceSoap.RegisterTellMe(RegisterTellMeRequest request)
		{
			return base.Channel.RegisterTellMe(request);
		}

		public long RegisterTellMe(AuthSoapHd AuthSoapHd, decimal ProjectId, string URL)
		{
			RegisterTellMeRequest registerTellMeRequest = new RegisterTellMeRequest();
			registerTellMeRequest.AuthSoapHd = AuthSoapHd;
			registerTellMeRequest.ProjectId = ProjectId;
			registerTellMeRequest.URL = URL;
			return ((ServiceSoap)this).RegisterTellMe(registerTellMeRequest).RegisterTellMeResult;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<RegisterTellMeResponse> ServiceSoap.RegisterTellMeAsync(RegisterTellMeRequest request)
		{
			return base.Channel.RegisterTellMeAsync(request);
		}

		public Task<RegisterTellMeResponse> RegisterTellMeAsync(AuthSoapHd AuthSoapHd, decimal ProjectId, string URL)
		{
			RegisterTellMeRequest registerTellMeRequest = new RegisterTellMeRequest();
			registerTellMeRequest.AuthSoapHd = AuthSoapHd;
			registerTellMeRequest.ProjectId = ProjectId;
			registerTellMeRequest.URL = URL;
			return ((ServiceSoap)this).RegisterTellMeAsync(registerTellMeRequest);
		}
	}
}
