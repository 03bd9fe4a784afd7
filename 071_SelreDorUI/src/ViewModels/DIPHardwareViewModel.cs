/*
 * View model for one piece of DIP hardware. It derives a display type string and an image path
 * from raw hardware details, either through the constructor or through an explicit cast from
 * DipHardwareDetails.
 */
using SelreDor.UI.Domain.DTOs;
using HardwareDetails = SelreDor.UI.Akka.ValueObject.DipHardwareDetails;

namespace SelreDor.UI.ViewModels
{
    public record DIPHardwareViewModel
    {
        public DIPHardwareViewModel(string hostname, string familyName, string ctn, string serialNumber, string chassisType)
        {
            Hostname = hostname;
            Type = SetType(familyName, ctn);
            SerialNumber = serialNumber;
            Image = SelectDIPIcon(chassisType);
        }

        public string Hostname { get; set; }
        public string Type { get; set; }
        public string SerialNumber { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// Returns empty only when both values are blank. Otherwise it joins them with five HTML
        /// non-breaking spaces, so "A" and "" yield "A" followed by the spaces.
        /// </summary>
        private string SetType(string familyName, string ctn)
        {
            return (string.IsNullOrWhiteSpace(familyName) && string.IsNullOrWhiteSpace(ctn)) ? string.Empty : $"{familyName}&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{ctn}";
        }

        private string SelectDIPIcon(string chassisType)
        {
            // "Box", null and any unrecognised chassis type all fall back to the same 44 image.
            return chassisType switch
            {
                "1U" => "images/DIP_DIPP 64.svg",
                "2U" => "images/DIPaio7000_2U.svg",
                "3U" => "images/DIPaio7000_3U.svg",
                "Box" => "images/DIP_DIPP 44.svg",
                _ => "images/DIP_DIPP 44.svg"
            };
        }

        #region operators

        /// <summary>
        /// Copies the five detail fields into the constructor, so Type and Image are computed here
        /// as well.
        /// </summary>
        public static explicit operator DIPHardwareViewModel(HardwareDetails details) =>
            new(details.Hostname, details.FamilyName, details.CTN, details.SerialNumber, details.ChassisType);

        #endregion
    }
}
