using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Evvovik.PortalClient.Domain.Model.Enum;

namespace Evvovik.DentalPortal.Server.WebService.SoapService
{
    // The SOAP data contracts; the client maps them onto the domain results by name (DataService.RuntimeData.Mapping).
    // Status codes are sent as numbers and read as the result code of each call.

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsResult
    {
        [DataMember] public int Status { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsUser
    {
        [DataMember] public Guid Uid { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string Nickname { get; set; }
        [DataMember] public char Gender { get; set; }
        [DataMember] public string Culture { get; set; }
        [DataMember] public Guid LastSelectedFavoriteLabId { get; set; }
        [DataMember] public UserType UserType { get; set; }
        [DataMember] public wsCustomer Customer { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsCustomer
    {
        [DataMember] public bool AnalyticsEnabled { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsHash
    {
        [DataMember] public string ActivationUrl { get; set; }
        [DataMember] public string HashValue { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsUserLoginResult
    {
        [DataMember] public UserLoginResultCode Status { get; set; }
        [DataMember] public Guid SessionId { get; set; }
        [DataMember] public wsUser User { get; set; }
        [DataMember] public wsHash Hash { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsCheckExistingExternalCredentialsResult
    {
        [DataMember] public CheckExistingExternalCredentialsResultCode Status { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsLab
    {
        [DataMember] public Guid Uid { get; set; }
        [DataMember] public string CompanyName { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsGetFavoriteLabsSelectListResult
    {
        [DataMember] public GetFavoriteLabsResultCode Status { get; set; }
        [DataMember] public List<wsLab> LabList { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsGetLabResult : wsResult
    {
        [DataMember] public wsLab Lab { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsGetLabIconResult : wsResult
    {
        [DataMember] public byte[] Icon { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsDentist
    {
        [DataMember] public Guid Uid { get; set; }
        [DataMember] public string CompanyName { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsGetDentistResult : wsResult
    {
        [DataMember] public wsDentist Dentist { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsCreateOrderResult : wsResult
    {
        [DataMember] public Guid OrderId { get; set; }
        [DataMember] public string OrderNumber { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsRestoration
    {
        [DataMember] public int[] Teeth { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public string Material { get; set; }
        [DataMember] public string MaterialClass { get; set; }
        [DataMember] public string Company { get; set; }
        [DataMember] public string FinalShadeGuide { get; set; }
        [DataMember] public string FinalShadeColor { get; set; }
        [DataMember] public string StumpShadeGuide { get; set; }
        [DataMember] public string StumpShadeColor { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsAddRestorationResult : wsResult
    {
        [DataMember] public Guid RestorationId { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsOrder
    {
        [DataMember] public Guid Uid { get; set; }
        [DataMember] public string OrderNumber { get; set; }
        [DataMember] public string PatientName { get; set; }
        [DataMember] public char PatientGender { get; set; }
        [DataMember] public Guid LabUid { get; set; }
        [DataMember] public string LabCompanyName { get; set; }
        [DataMember] public string Instruction { get; set; }
        [DataMember] public DateTime? ReturnDate { get; set; }
        [DataMember] public OrderState State { get; set; }
        [DataMember] public string DentalCaseFileFileName { get; set; }
        [DataMember] public long DentalCaseFileSize { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsGetOrdersResult : wsResult
    {
        [DataMember] public List<wsOrder> Orders { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsKeyValue
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public string Value { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsGetUrlResult : wsResult
    {
        [DataMember] public List<wsKeyValue> KeyList { get; set; }
    }

    [DataContract(Namespace = Interface.ServiceNamespace.Value)]
    public class wsAddFileResult : wsResult
    {
        [DataMember] public Guid FileId { get; set; }
    }
}
