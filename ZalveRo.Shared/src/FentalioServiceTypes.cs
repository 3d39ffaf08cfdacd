using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ZalveRo.Shared.Mobi.FentalioService
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://service.fentalio.example/", ConfigurationName="FentalioService.Api2015Soap")]
    public interface Api2015Soap
    {
        [OperationContract(Action="http://service.fentalio.example/GetTime", ReplyAction="*")]
        System.DateTime GetTime(bool utc);
        
        [OperationContract(Action="http://service.fentalio.example/GetApiVersion", ReplyAction="*")]
        int GetApiVersion();
        
        [OperationContract(Action="http://service.fentalio.example/GetSidebarPage", ReplyAction="*")]
        FentalioService.GetSidebarPageResponse GetSidebarPage(FentalioService.GetSidebarPageRequest request);
        
        [OperationContract(Action="http://service.fentalio.example/IsSupport", ReplyAction="*")]
        FentalioService.IsSupportResponse IsSupport(FentalioService.IsSupportRequest request);
        
        [OperationContract(Action="http://service.fentalio.example/GetTasks", ReplyAction="*")]
        FentalioService.GetTasksResponse GetTasks(FentalioService.GetTasksRequest request);
        
        [OperationContract(Action="http://service.fentalio.example/PostResults", ReplyAction="*")]
        FentalioService.PostResultsResponse PostResults(FentalioService.PostResultsRequest request);
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetSidebarPageRequest
    {
        [MessageBodyMember(Namespace="http://service.fentalio.example/", Order=0, Name="GetSidebarPage")]
        public FentalioService.GetSidebarPageRequestBody Body;
        
        public GetSidebarPageRequest()
        {
        }
        
        public GetSidebarPageRequest(FentalioService.GetSidebarPageRequestBody Body)
        {
            this.Body = Body;
        }
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetSidebarPageRequestBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string clientVersion;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string clientID;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string tag;
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class IsSupportRequestBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string clientVersion;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public string clientID;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string tag;
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class IsSupportResponseBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public FentalioService.MSupportResponse IsSupportResult;
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetTasksRequestBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public FentalioService.MTaskRequest request;
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class GetTasksResponseBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public FentalioService.MTaskResponse GetTasksResult;
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class PostResultsRequestBody
    {
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string clientId;
        
        [DataMember(EmitDefaultValue=false, Order=1)]
        public FentalioService.MTaskResult[] results;
        
        [DataMember(EmitDefaultValue=false, Order=2)]
        public string tag;
    }
    
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [DataContract(Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class PostResultsResponseBody
    {
    }
    
    [DebuggerStepThrough]
    [DataContract(Name="MSupportResponse", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class MSupportResponse
    {
        [DataMember]
        public bool IsSupported { get; set; }
    }
    
    [DebuggerStepThrough]
    [DataContract(Name="MTaskRequest", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class MTaskRequest
    {
        [DataMember(EmitDefaultValue=false)]
        public string ClientVersion { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public string ClientID { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public string Tag { get; set; }
        
        [DataMember]
        public bool AsService { get; set; }
    }
    
    [DebuggerStepThrough]
    [DataContract(Name="MTaskResponse", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class MTaskResponse
    {
        [DataMember]
        public int RestSeconds { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public MGoTask[] Tasks { get; set; }
    }
    
    [DebuggerStepThrough]
    [DataContract(Name="MGoTask", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class MGoTask
    {
        [DataMember]
        public long TaskID { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public string TaskName { get; set; }
        
        [DataMember]
        public long EngineID { get; set; }
        
        [DataMember]
        public int BoardSize { get; set; }
        
        [DataMember]
        public float Komi { get; set; }
        
        [DataMember]
        public bool ChineseRule { get; set; }
        
        [DataMember]
        public EPlayColor PlayColor { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public MPlayPoint[] Handicaps { get; set; }
    }
    
    [DebuggerStepThrough]
    [DataContract(Name="MTaskResult", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class MTaskResult
    {
        [DataMember]
        public long TaskID { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public MPlayPoint Point { get; set; }
        
        [DataMember]
        public bool HasScore { get; set; }
        
        [DataMember]
        public float Score { get; set; }
        
        [DataMember]
        public int ProcessTime { get; set; }
        
        [DataMember(EmitDefaultValue=false)]
        public string Tag { get; set; }
    }
    
    [DebuggerStepThrough]
    [DataContract(Name="MPlayPoint", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class MPlayPoint
    {
        [DataMember]
        public EPlayColor Color { get; set; }
        
        [DataMember]
        public int PlayOrder { get; set; }
        
        [DataMember]
        public int X { get; set; }
        
        [DataMember]
        public int Y { get; set; }
    }
    
    [DataContract(Name="EPlayColor", Namespace="http://service.fentalio.example/")]
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public enum EPlayColor : int
    {
        [EnumMember]
        Black = 0,
        
        [EnumMember]
        White = 1,
    }
}
