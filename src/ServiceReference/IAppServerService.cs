namespace ComBridge.ServiceReference {
    using System;
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKGnLgtraWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IAppServerService {

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKGnLgtraWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnLgtraWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnLgtraWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnLgtraWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_GetParams", ReplyAction="http://kactus/IKGnLgtraWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnLgtraWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AS_Execute", ReplyAction="http://kactus/IKGnLgtraWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);


        [System.ServiceModel.OperationContract(Action = "http://kactus/IKGnLgtraWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnLgtraWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/Generic", ReplyAction="http://kactus/IKGnLgtraWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnLgtraWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnLgtraWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnLgtraWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/GenerarRMT", ReplyAction="http://kactus/IKGnLgtraWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnLgtraWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContract(Action="http://kactus/IKGnLgtraWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnLgtraWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
