/*
 * Tests of ApplianceInstallerInfo. They cover finding a scanned installer's entry among the known
 * installers, the caption built from the version in the file name, the order a list of installers
 * sorts into, and the certificate check of a file that carries no signature.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApplianceFinder.DTO;

namespace ApplianceFinder.Tests
{
    /// <summary>
    /// The finder's rules that run without a window, with the settings of 018's App.config.
    /// </summary>
    public class ApplianceInstallerInfoTests
    {
        [Fact]
        public void Scanned_file_of_a_known_installer_gets_its_settings_entry()
        {
            // The path has a folder in front and a version after the name, and it must still match
            // the known GARTEVO entry.
            var details = ApplianceInstallerInfo.GetKnowInstallerDetails(Path.Combine("ApplianceSetup", "GARTEVO_02.10.0345.exe"));

            Assert.NotNull(details);
            Assert.Equal("Ixdalin", details.Vendor);
            Assert.Equal("15", details.DurationInMinutes);
        }

        [Fact]
        public void File_of_no_known_installer_has_no_entry()
        {
            Assert.Null(ApplianceInstallerInfo.GetKnowInstallerDetails(Path.Combine("ApplianceSetup", "Other_02.10.0345.exe")));
        }

        [Theory]
        [InlineData("GARTEVO_02.10.0345.exe", "GARTEVO - 02.10.0345")]
        [InlineData("GARTEVO.exe", "GARTEVO - 00.00.0000")]
        public void Caption_shows_the_version_read_from_the_file_name(string fileName, string caption)
        {
            var details = ApplianceInstallerInfo.GetKnowInstallerDetails(fileName);

            Assert.Equal(caption, new ApplianceInstallerInfo(fileName, details).CaptionText);
        }

        [Fact]
        public void Installers_sort_by_vendor_then_product_with_the_newest_version_first()
        {
            var older = Info("Alpha_2.9.0999.exe", "Vendor B", "Alpha");
            var newer = Info("Alpha_2.10.0001.exe", "Vendor B", "Alpha");
            var otherProduct = Info("Beta_1.0.0000.exe", "Vendor B", "Beta");
            var otherVendor = Info("Gamma_9.0.0000.exe", "Vendor A", "Gamma");
            var list = new List<ApplianceInstallerInfo> { older, otherProduct, newer, otherVendor };

            list.Sort();

            // Vendor A sorts before Vendor B. Within Vendor B, Alpha comes before Beta. 2.10.0001
            // comes ahead of 2.9.0999, which shows that versions are compared part by part as
            // numbers: as text, "2.9" would be the greater.
            Assert.Equal(new[] { otherVendor, newer, older, otherProduct }, list);
        }

        [Fact]
        public void Unsigned_installer_fails_the_certificate_check()
        {
            var fileName = Path.GetTempFileName();
            // The file starts like an executable but has no Authenticode signature, so no
            // certificate subject name can be read from it.
            File.WriteAllText(fileName, "MZ unsigned");
            try
            {
                Assert.False(ApplianceInstallerInfo.HasCorrectCertificationSubjectName(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        private static ApplianceInstallerInfo Info(string fileName, string vendor, string product)
        {
            return new ApplianceInstallerInfo(fileName, new InstallerDetails { Vendor = vendor, DisplayName = product });
        }
    }
}
