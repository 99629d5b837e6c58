using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evvovik.PortalClient.Domain.Model.Enum;

namespace Evvovik.PortalClient.Domain.Model
{
    public class Order : INotifyPropertyChanged
    {
        private OrderUploadInfo orderUploadInfo = new OrderUploadInfo();
        private OrderState state;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Uid { get; set; }
        public string OrderNumber { get; set; }
        public string PatientName { get; set; }
        public Patient Patient { get; set; } = new Patient();
        public Dentist Dentist { get; set; } = new Dentist();
        public Lab Lab { get; set; }
        public string Instruction { get; set; }
        public DateTime? ReturnDate { get; set; }
        public bool ReturnTimeIsMandatory { get; set; }
        public File DentalCaseFile { get; set; } = new File();
        public List<Restoration> Restorations { get; set; } = new List<Restoration>();

        public OrderState State
        {
            get { return state; }
            set { state = value; OnPropertyChanged(); }
        }

        public OrderUploadInfo OrderUploadInfo
        {
            get { return orderUploadInfo; }
            set { orderUploadInfo = value; OnPropertyChanged(); }
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return string.Format("{0} {1} ({2})", OrderNumber, PatientName, State);
        }
    }

    public class OrderUploadInfo
    {
        public FileState UploadState { get; set; }
        public double UploadProgress { get; set; }
        public string RemainingTime { get; set; }
        public string UploadProgressStateString { get; set; }
    }

    public class File
    {
        public Guid Uid { get; set; }
        public string FileName { get; set; }
        public string LocalFileName { get; set; }
        public FileState CurrentFileState { get; set; }
    }

    public class Patient
    {
        public char Gender { get; set; }
        public string Insurance { get; set; }
        public DateTime? Birthday { get; set; }

        public string GetPatientAge()
        {
            if (!Birthday.HasValue)
            {
                return string.Empty;
            }
            var age = DateTime.Today.Year - Birthday.Value.Year;
            return (Birthday.Value.Date > DateTime.Today.AddYears(-age) ? age - 1 : age).ToString();
        }
    }

    public class Dentist
    {
        public Guid Uid { get; set; }
        public string CompanyName { get; set; }
    }

    public class Lab
    {
        public Guid Uid { get; set; }
        public string CompanyName { get; set; }

        /// <summary>
        /// The lab's icon (an ImageSource; typed as object so that the data layer loads without WPF).
        /// </summary>
        public object CompanyImage { get; set; }
    }

    public class Customer
    {
        public bool AnalyticsEnabled { get; set; }
    }

    public class User
    {
        public Guid Uid { get; set; }
        public string Username { get; set; }
        public string Nickname { get; set; }
        public char Gender { get; set; }
        public string Culture { get; set; }
        public Guid LastSelectedFavoriteLabId { get; set; }
        public UserType UserType { get; set; }
        public Customer Customer { get; set; } = new Customer();

        /// <summary>
        /// The number of orders that one list page shows.
        /// </summary>
        public int GetListrange()
        {
            return 50;
        }
    }

    public class Hash
    {
        public string ActivationUrl { get; set; }
        public string HashValue { get; set; }
    }

    public class Restoration
    {
        public Guid Uid { get; set; }
        public string Type { get; set; }
        public List<RestorationElement> RestorationElements { get; set; } = new List<RestorationElement>();
        public Material Material { get; set; } = new Material();
        public MaterialClass MaterialClass { get; set; } = new MaterialClass();
        public Shade FinalShade { get; set; } = new Shade();
        public Shade StumpShade { get; set; } = new Shade();
    }

    public class RestorationElement
    {
        public int ToothNumber { get; set; }

        public override string ToString()
        {
            return ToothNumber.ToString();
        }
    }

    public class Material
    {
        public string Name { get; set; }
        public string Company { get; set; }
    }

    public class MaterialClass
    {
        public string Name { get; set; }
        public string BaseName { get; set; }
    }

    public class Shade
    {
        public string Guide { get; set; }
        public string Color { get; set; }
    }

    /// <summary>
    /// Start data of the host's login; the login itself runs in the portal's login view.
    /// </summary>
    public class LoginData
    {
    }
}

namespace Evvovik.PortalClient.Domain.Model.Results
{
    using Evvovik.PortalClient.Domain.Model;

    public class UserLoginResult
    {
        public UserLoginResultCode Status { get; set; }
        public Guid SessionId { get; set; }
        public User User { get; set; }
        public Hash Hash { get; set; }

        public override string ToString() { return Status.ToString(); }
    }

    public class GetFavoriteLabsSelectListResult
    {
        public GetFavoriteLabsResultCode Status { get; set; }
        public List<Lab> LabList { get; set; } = new List<Lab>();

        public override string ToString() { return string.Format("{0}, {1} labs", Status, LabList?.Count); }
    }

    public class GetFavoriteReceiversSelectListResult
    {
        public GetFavoriteLabsResultCode Status { get; set; }
        public List<Lab> ReceiverList { get; set; } = new List<Lab>();

        public override string ToString() { return string.Format("{0}, {1} receivers", Status, ReceiverList?.Count); }
    }

    public class GetLabResult { public GetLabResultCode Status { get; set; } public Lab Lab { get; set; } }
    public class GetLabIconResult { public GetLabIconResultCode Status { get; set; } public byte[] Icon { get; set; } }
    public class SetLastSelectedFavoriteLabResult { public SetLastSelectedFavoriteLabResultCode Status { get; set; } }
    public class GetDentistResult { public GetDentistResultCode Status { get; set; } public Dentist Dentist { get; set; } }
    public class CreateOrderResult { public CreateOrderResultCode Status { get; set; } public Guid OrderId { get; set; } public string OrderNumber { get; set; } }
    public class AddRestorationResult { public AddRestorationResultCode Status { get; set; } public Guid RestorationId { get; set; } }
    public class UpdateOrderResult { public UpdateOrderResultCode Status { get; set; } }
    public class AddOrderToCartResult { public AddOrderToCartResultCode Status { get; set; } }
    public class SubmitCartResult { public SubmitCartResultCode Status { get; set; } }
    public class AddFileResult { public AddFileResultCode Status { get; set; } public Guid FileId { get; set; } }
    public class GetUrlResult { public GetUrlResultCode Status { get; set; } public List<KeyValuePair<string, string>> KeyList { get; set; } = new List<KeyValuePair<string, string>>(); }
}

namespace Evvovik.PortalClient.Domain.Exceptions
{
    public class SessionException : System.Exception
    {
        public SessionException(string message) : base(message) { }
    }

    public class RepositoryException : System.Exception
    {
        public RepositoryException(string message) : base(message) { }
    }
}
