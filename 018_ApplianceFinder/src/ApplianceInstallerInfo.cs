/*
 * Describes one installer file found on a drive. Vendor and product come from the configured
 * known-installer details, and the version is parsed from the file name with a configured regex.
 * Entries are equal when their file names match, and they sort by vendor, product and then newest
 * version first. Static helpers match a file name against the configured known installers and
 * accept a file only when its signing certificate subject and embedded signature check out.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using ApplianceFinder.DTO;
using ApplianceFinder.Properties;

namespace ApplianceFinder
{
    internal class ApplianceInstallerInfo : IEquatable<ApplianceInstallerInfo>, IComparable<ApplianceInstallerInfo>
    {
        #region private data
        private string m_installerFileName;
        private VersionNumber m_versionNumber;
        private string m_captionText;
        private string m_vendorName;
        private string m_productName;
        #endregion

        #region IEquatable interface
        /// <summary>
        /// Two entries are equal when their file names match; a null other is never equal.
        /// </summary>
        public bool Equals(ApplianceInstallerInfo other)
        {
            if (other == null)
            {
                return false;
            }
            return object.Equals(FileName, other.FileName);
        }
        #endregion

        #region IComparable
        /// <summary>
        /// Orders by vendor, then by product, both ascending, then by version descending so that
        /// the newest build comes first. It never returns 0, because equal versions give 1. For
        /// example, 2.1.3 (2010003) compared with 2.0.10 (2000010) returns -1.
        /// </summary>
        public int CompareTo(ApplianceInstallerInfo other)
        {
            if (m_vendorName != other.m_vendorName)
            {
                return (m_vendorName.CompareTo(other.m_vendorName) > 0) ? 1 : -1;
            }
            if (m_productName != other.m_productName)
            {
                return (m_productName.CompareTo(other.m_productName) > 0) ? 1 : -1;
            }
            return (m_versionNumber.GetVersionNumberAsInteger() > other.m_versionNumber.GetVersionNumberAsInteger()) ? -1 : 1;
        }

        #endregion

        #region local enum KnownInstaller
        enum KnownInstaller { installerGARTEVO = 0 };
        #endregion

        #region local struct VersionNumber

        private struct VersionNumber
        {
            private string m_major;
            private string m_minor;
            private string m_build;

            internal VersionNumber(string major, string minor, string build)
            {
                m_major = major;
                m_minor = minor;
                m_build = build;
            }

            internal string GetVersionString()
            {
                return m_major + "." + m_minor + "." + m_build;
            }

            /// <summary>
            /// Packs the parts as major*1,000,000 + minor*10,000 + build, so "3", "12", "0457"
            /// gives 3,120,457. This ordering holds only while minor stays below 100 and build
            /// below 10,000.
            /// </summary>
            internal int GetVersionNumberAsInteger()
            {
                return Convert.ToInt32(m_major) * 1000000 + Convert.ToInt32(m_minor) * 10000 + Convert.ToInt32(m_build);
            }
        }

        #endregion


        /// <summary>
        /// Returns the first configured known installer whose non-blank Installer text occurs in
        /// the file name, using a case-sensitive match, or null when none matches.
        /// </summary>
        public static InstallerDetails GetKnowInstallerDetails(string installerFileName)
        {
            for(int i = 0; i < Settings.Default.KnowInstallers.Count; ++i)
            {
                var installer = Settings.Default.KnowInstallers[i];
                if (!string.IsNullOrWhiteSpace(installer.Installer))
                {
                    if (installerFileName.Contains(installer.Installer))
                    {
                        return installer;
                    }
                }
            }
            return null;
        }

        internal string FileName
        {
            get { return m_installerFileName; }
        }

        internal string CaptionText
        {
            get { return m_captionText; }
        }

        internal string VendorName
        {
            get
            {
                return m_vendorName;
            }
        }

        internal string ProductName
        {
            get
            {
                return m_productName;
            }
        }

        internal ApplianceInstallerInfo(string installerFileName, InstallerDetails installerDetails)
        {
            m_installerFileName = installerFileName;
            m_versionNumber = ParseVersionNumberFromFileName(installerFileName);
            m_vendorName = installerDetails.Vendor;
            m_productName = installerDetails.DisplayName;
            // The caption joins product and version, for example "Product - 1.2.3".
            m_captionText = m_productName + " - " + m_versionNumber.GetVersionString();
        }

        /// <summary>
        /// Passes only when the file yields a certificate, its subject contains at least one of the
        /// '|'-separated configured snippets, and the embedded signature check returns Success. Any
        /// exception while loading or verifying gives false.
        /// </summary>
        internal static bool HasCorrectCertificationSubjectName(string fileName)
        {
            X509Certificate2 installerCertificate = null;

            SignatureCheck.WinVerifyTrustResult verificationResult = SignatureCheck.WinVerifyTrustResult.SignatureOrFileCorrupt;

            try 
            {
                installerCertificate =  new X509Certificate2(fileName);
                verificationResult = SignatureCheck.WinTrust.VerifyEmbeddedSignature(fileName);
            }
            catch
            {
                return false;
            }


            if (installerCertificate == null)
            {
                return false;
            }

            // the certificate subject may differ somehow 
            var subjectSnippets = Constants.CERTIFICATE_SUBJECT_NAME.Split('|');
            // With the snippets "A|B", a subject containing A or B passes this check.
            if (!subjectSnippets.Any((subjectName) => installerCertificate.Subject.Contains(subjectName)))
            {
                return false;
            }


            // signature or catalog (DotNet or QtFramework)
            return verificationResult == SignatureCheck.WinVerifyTrustResult.Success;
        }

        /// <summary>
        /// When the configured pattern yields four groups (the whole match plus three captures),
        /// those captures become major, minor and build. Otherwise the version falls back to
        /// 00.00.0000, whose integer value is 0.
        /// </summary>
        private VersionNumber ParseVersionNumberFromFileName(string filename)
        {
            Match match = Regex.Match(filename, Constants.BUILD_VERSION_MASK);

            if (match.Groups.Count == 4)
            {
                return new VersionNumber(match.Groups[1].ToString(),
                                         match.Groups[2].ToString(),
                                         match.Groups[3].ToString());
            }

            return new VersionNumber("00", "00", "0000");
        }
    }
}
