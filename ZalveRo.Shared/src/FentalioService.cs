using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ZalveRo.Shared.Mobi.FentalioService
{
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetSidebarPageResponse
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="GetSidebarPageResponse")]
        public FentalioService.GetSidebarPageResponseBody Body;
        
        public GetSidebarPageResponse()
        {
        }
        
        public GetSidebarPageResponse(FentalioService.GetSidebarPageResponseBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetSidebarPageResponseBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string GetSidebarPageResult;

        public GetSidebarPageResponseBody()
        {
        }
        
        public GetSidebarPageResponseBody(string GetSidebarPageResult)
        {
            this.GetSidebarPageResult = GetSidebarPageResult;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class IsSupportRequest
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="IsSupport")]
        public FentalioService.IsSupportRequestBody Body;
        
        public IsSupportRequest()
        {
        }
        
        public IsSupportRequest(FentalioService.IsSupportRequestBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class IsSupportResponse
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="IsSupportResponse")]
        public FentalioService.IsSupportResponseBody Body;
        
        public IsSupportResponse()
        {
        }
        
        public IsSupportResponse(FentalioService.IsSupportResponseBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetTasksRequest
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="GetTasks")]
        public FentalioService.GetTasksRequestBody Body;
        
        public GetTasksRequest()
        {
        }
        
        public GetTasksRequest(FentalioService.GetTasksRequestBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetTasksResponse
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="GetTasksResponse")]
        public FentalioService.GetTasksResponseBody Body;
        
        public GetTasksResponse()
        {
        }
        
        public GetTasksResponse(FentalioService.GetTasksResponseBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class PostResultsRequest
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="PostResults")]
        public FentalioService.PostResultsRequestBody Body;
        
        public PostResultsRequest()
        {
        }
        
        public PostResultsRequest(FentalioService.PostResultsRequestBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class PostResultsResponse
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="PostResultsResponse")]
        public FentalioService.PostResultsResponseBody Body;
        
        public PostResultsResponse()
        {
        }
        
        public PostResultsResponse(FentalioService.PostResultsResponseBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class Api2015SoapClient : System.ServiceModel.ClientBase<FentalioService.Api2015Soap>, FentalioService.Api2015Soap
    {
        
        public Api2015SoapClient()
        {
        }
        
        public Api2015SoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public Api2015SoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public Api2015SoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public Api2015SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public System.DateTime GetTime(bool utc)
        {
            return base.Channel.GetTime(utc);
        }
        
        public int GetApiVersion()
        {
            return base.Channel.GetApiVersion();
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Mobi.FentalioService.GetSidebarPageResponse FentalioService.Api2015Soap.GetSidebarPage(Mobi.FentalioService.GetSidebarPageRequest request)
        {
            return base.Channel.GetSidebarPage(request);
        }
        
        public string GetSidebarPage(string clientVersion, string clientID, string tag)
        {
            Mobi.FentalioService.GetSidebarPageRequest inValue = new Mobi.FentalioService.GetSidebarPageRequest();
            inValue.Body = new Mobi.FentalioService.GetSidebarPageRequestBody();
            inValue.Body.clientVersion = clientVersion;
            inValue.Body.clientID = clientID;
            inValue.Body.tag = tag;
            Mobi.FentalioService.GetSidebarPageResponse retVal = ((Mobi.FentalioService.Api2015Soap)(this)).GetSidebarPage(inValue);
            return retVal.Body.GetSidebarPageResult;
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Mobi.FentalioService.IsSupportResponse FentalioService.Api2015Soap.IsSupport(Mobi.FentalioService.IsSupportRequest request)
        {
            return base.Channel.IsSupport(request);
        }
        
        public Mobi.FentalioService.MSupportResponse IsSupport(string clientVersion, string clientID, string tag)
        {
            Mobi.FentalioService.IsSupportRequest inValue = new Mobi.FentalioService.IsSupportRequest();
            inValue.Body = new Mobi.FentalioService.IsSupportRequestBody();
            inValue.Body.clientVersion = clientVersion;
            inValue.Body.clientID = clientID;
            inValue.Body.tag = tag;
            Mobi.FentalioService.IsSupportResponse retVal = ((Mobi.FentalioService.Api2015Soap)(this)).IsSupport(inValue);
            return retVal.Body.IsSupportResult;
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Mobi.FentalioService.GetTasksResponse FentalioService.Api2015Soap.GetTasks(Mobi.FentalioService.GetTasksRequest request)
        {
            return base.Channel.GetTasks(request);
        }
        
        public Mobi.FentalioService.MTaskResponse GetTasks(Mobi.FentalioService.MTaskRequest request)
        {
            Mobi.FentalioService.GetTasksRequest inValue = new Mobi.FentalioService.GetTasksRequest();
            inValue.Body = new Mobi.FentalioService.GetTasksRequestBody();
            inValue.Body.request = request;
            Mobi.FentalioService.GetTasksResponse retVal = ((Mobi.FentalioService.Api2015Soap)(this)).GetTasks(inValue);
            return retVal.Body.GetTasksResult;
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Mobi.FentalioService.PostResultsResponse FentalioService.Api2015Soap.PostResults(Mobi.FentalioService.PostResultsRequest request)
        {
            return base.Channel.PostResults(request);
        }
        
        public void PostResults(string clientId, Mobi.FentalioService.MTaskResult[] results, string tag)
        {
            Mobi.FentalioService.PostResultsRequest inValue = new Mobi.FentalioService.PostResultsRequest();
            inValue.Body = new Mobi.FentalioService.PostResultsRequestBody();
            inValue.Body.clientId = clientId;
            inValue.Body.results = results;
            inValue.Body.tag = tag;
            ((Mobi.FentalioService.Api2015Soap)(this)).PostResults(inValue);
        }
    }
}
