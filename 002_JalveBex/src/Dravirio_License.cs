/*
 * Ties a subscription to the current computer. The constructor builds a hardware fingerprint from
 * WMI queries and derives AES keys and IVs from two configured passwords. InitializeLicense reads
 * or creates encrypted values P1 to P7 under the current user's Software registry key, subtracts
 * the days elapsed since the last run and sets IsActive. GetRequestCode encrypts the fingerprint
 * and counters with the u key pair. Subscribe decrypts a subscription code with the m key pair and
 * adds its days if the code matches this machine, the first-run date and a higher key number.
 * After a successful load or an accepted key, the state is posted to a server, and GetRequestCode
 * relies on InitializeLicense having loaded the stored fingerprint first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Http;
using Microsoft.Win32;
using System.Net.Http.Headers;
using System.Globalization;
using System.Security;

namespace JalveBex
{
    /// <summary>
    /// State is loaded from the registry by InitializeLicense and changed by Subscribe; each change
    /// is written back encrypted with mKey/mIV, so the stored values and these fields stay in step.
    /// </summary>
    public class Dravirio_License
    {
        /// <summary>
        /// Fingerprint of the running computer, built once in the constructor from five WMI lookups
        /// and compared with the stored fingerprint and with the one inside a subscription code.
        /// </summary>
        private readonly MachineID mvar_MachineID;
        private bool mvar_IsActive;
        private readonly string mvar_AppRegistryPath;
        /// <summary>
        /// Name of the subkey under the application's registry path that holds the encrypted values
        /// P1 to P7.
        /// </summary>
        private readonly string mvar_AppLicenseRegistryKeyName = "Subscription";
        /// <summary>
        /// Set when the stored values cannot be read or the application key is absent; once true,
        /// ShowSubscriptionDialog and Subscribe only show the error message.
        /// </summary>
        private bool mvar_SecurityProblem;
        /// <summary>
        /// Fingerprint decrypted from P2; after a key is accepted it is replaced by the current
        /// fingerprint.
        /// </summary>
        private MachineID mvar_PreviousMachineID;
        /// <summary>
        /// Activation date as yyyyMMdd from P7, or the unencrypted default sentinel while P7 has
        /// never been written, which holds until the first key is accepted.
        /// </summary>
        private string mvar_LastKeyActivationDate;
        /// <summary>
        /// Number of the last accepted key (P3); Subscribe only accepts codes with a larger number,
        /// so the same code cannot be applied twice.
        /// </summary>
        private int mvar_LastKeyNumber;
        /// <summary>
        /// Remaining days (P4), reduced on each start by the days since P1, raised by accepted
        /// keys, and clamped at zero by InitializeLicense.
        /// </summary>
        private int mvar_SubscriptionDaysLeft;
        /// <summary>
        /// First-run date as yyyyMMdd (P5), written once when the subkey is created; Subscribe
        /// compares its integer value with the fourth field of a code.
        /// </summary>
        private string mvar_FirstRunDate;
        /// <summary>
        /// Running total of all days granted by accepted keys (P6).
        /// </summary>
        private int mvar_SubscriptionAllDays;

        /// <summary>
        /// Static, so one client, its base address and its default headers are shared by every
        /// instance.
        /// </summary>
        static readonly HttpClient LicenseServerHttpClient = new HttpClient();
        readonly string mvar_UpdateLicenseInfoOnServerPHPaddress;
        readonly string mvar_UpdateLicenseInfoOnServerPHPauthorization;
        readonly bool mvar_EnableHttpRequest;
        // Constructors
        public Dravirio_License(LicenseData licData, BuyerData buyer)
        {
            //HttpClient
            var baseaddress = new Uri(licData.BaseServerAddress);
            // HttpClient only allows BaseAddress to be set before the shared client sends its
            // first request and throws InvalidOperationException afterwards, so further instances
            // have to be constructed before any upload starts.
            LicenseServerHttpClient.BaseAddress = baseaddress;
            // This is a process-wide setting that forces TLS 1.2 for ServicePointManager
            // connections in general, not only for this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            System.Net.ServicePoint sp = System.Net.ServicePointManager.FindServicePoint(baseaddress);
            if (sp != null)
            {
                // At most 10 parallel connections to the server; a connection is recycled after
                // 5000 ms and dropped after 2000 ms idle.
                sp.ConnectionLimit = 10;
                sp.ConnectionLeaseTimeout = 5000;
                sp.MaxIdleTime = 2000;
            }

            // The same fingerprint is used for the request code, the P2 registry value, the
            // comparison in Subscribe and the server upload.
            mvar_MachineID = new MachineID(GetBaseBoardID(), GetHDD_ID(), GetProcessorID(), GetSMBIOS_UUID(), GetMACaddress());

            // SHA-256 yields exactly the 32 bytes AES-256 needs, and MD5 yields the 16 bytes of an
            // AES block for the IV, so each password maps deterministically to one key and IV; the
            // m pair protects registry values and subscription codes, the u pair only request
            // codes.
            var utf16 = new UnicodeEncoding();
            byte[] mPasswordBytes = utf16.GetBytes(licData.MPassword);
            byte[] uPasswordBytes = utf16.GetBytes(licData.UPassword);
            mKey = SHA256.Create().ComputeHash(mPasswordBytes);
            mIV = MD5.Create().ComputeHash(mPasswordBytes);
            uKey = SHA256.Create().ComputeHash(uPasswordBytes);
            uIV = MD5.Create().ComputeHash(uPasswordBytes);
            // Path relative to HKCU\Software; for example, Manufacturer "M" and ApplicationName
            // "App" give "M\App", and the license subkey lives under it.
            mvar_AppRegistryPath = licData.Manufacturer + "\\" + licData.ApplicationName;
            AppName = licData.ApplicationName;
            Message3PartApp = licData.Message3PartApp;
            Buyer = buyer;
            SubscriptionCommandName = licData.SubscriptionCommandName;
            ActivityDetailsCommandName = licData.ActivityDetailsCommandName;
            mvar_UpdateLicenseInfoOnServerPHPaddress = licData.UpdateLicenseInfoOnServerPHPaddress;
            mvar_UpdateLicenseInfoOnServerPHPauthorization = licData.UpdateLicenseInfoOnServerPHPauthorization;
            mvar_EnableHttpRequest = licData.EnableHttpRequest;
        }

        ~Dravirio_License()
        {
            LicenseServerHttpClient.Dispose();
        }

        // Methods
        private string Encrypt(string plainText, byte[] key, byte[] iv)
        {
            // AES in CBC mode with the default PKCS7 padding; the plaintext is taken as ASCII, so
            // non-ASCII characters become '?', and the ciphertext is returned as Base64 so it can
            // be stored as a registry string.
            var aesAlg = Aes.Create();
            aesAlg.Mode = CipherMode.CBC;
            var key32 = new byte[32];
            // Only the first 32 bytes are used, so key must be at least 32 bytes long or
            // Array.Copy throws; the SHA-256 keys from the constructor are exactly 32.
            Array.Copy(key, 0, key32, 0, 32);
            aesAlg.Key = key32;
            // The IV must be 16 bytes, the AES block size, which the MD5 hashes supply.
            aesAlg.IV = iv;
            var msEncrypt = new MemoryStream();
            var encryptor = aesAlg.CreateEncryptor();
            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
            byte[] bytesToBeEncrypted = Encoding.ASCII.GetBytes(plainText);
            csEncrypt.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
            // FlushFinalBlock pads and writes the last block; ToArray has to come after it, or the
            // output would miss that block.
            csEncrypt.FlushFinalBlock();
            byte[] encryptedBytes = msEncrypt.ToArray();
            msEncrypt.Close();
            csEncrypt.Close();
            string encryptedValue = Convert.ToBase64String(encryptedBytes, 0, encryptedBytes.Length);
            return encryptedValue;
        }

        /// <summary>
        /// Mirrors Encrypt: the Base64 text is decoded, pushed through a decryptor in write mode,
        /// and FlushFinalBlock strips the padding. Invalid Base64, or a wrong key or IV that
        /// usually leaves invalid padding, throws; finally closes the streams and the exception
        /// reaches the caller, where InitializeLicense and Subscribe catch it.
        /// </summary>
        private string Decrypt(string cipherText, byte[] key, byte[] iv)
        {
            var aesAlg = Aes.Create();
            aesAlg.Mode = CipherMode.CBC;
            var key32 = new byte[32];
            Array.Copy(key, 0, key32, 0, 32);
            aesAlg.Key = key32;
            aesAlg.IV = iv;
            var msEncrypt = new MemoryStream();
            var encryptor = aesAlg.CreateDecryptor();
            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
            string OriginalText = string.Empty;
            try
            {
                byte[] encryption = Convert.FromBase64String(cipherText);
                csEncrypt.Write(encryption, 0, encryption.Length);
                csEncrypt.FlushFinalBlock();
                byte[] encryptedBytes = msEncrypt.ToArray();

                // Read back as ASCII to match the encoding Encrypt used.
                OriginalText = Encoding.ASCII.GetString(encryptedBytes, 0, encryptedBytes.Length);
            }
            finally
            {
                msEncrypt.Close();
                csEncrypt.Close();
            }
            return OriginalText;
        }

        /// <summary>
        /// Queries Win32_ComputerSystemProduct on the local machine and keeps its UUID. The break
        /// only leaves the property loop, so with several result objects the last one that has a
        /// UUID wins, and with none the result is empty.
        /// </summary>
        private string GetSMBIOS_UUID()
        {
            string serialNumber = "";
            var manObjCtrl = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            var selectQuery = new SelectQuery("select * from Win32_ComputerSystemProduct");
            using (var searcher = new ManagementObjectSearcher(manObjCtrl, selectQuery))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (ManagementBaseObject resultObject in resultCollection)
                    {
                        var wmiSearchResult = (ManagementObject)resultObject;
                        foreach (PropertyData resultProperties in wmiSearchResult.Properties)
                        {
                            if (resultProperties.Value != null && resultProperties.Name == "UUID")
                            {
                                serialNumber = resultProperties.Value.ToString();
                                break;
                            }
                        }
                    }
                }
            }
            // Each hardware getter strips '/' and '|' from its value; '/' separates the fields of
            // request and subscription codes, so fingerprint parts cannot contain it.
            return serialNumber.Replace("/", "").Replace("|", "");
        }

        /// <summary>
        /// Joins Manufacturer, Product, Version and SerialNumber of Win32_BaseBoard with commas in
        /// that order; null or missing properties leave empty parts, so a board reporting only
        /// Manufacturer "X" gives "X,,,".
        /// </summary>
        private string GetBaseBoardID()
        {
            string serialNumber = "";
            string manufacturer = "";
            string product = "";
            string versija = "";
            var manObjCtrl = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            var selectQuery = new SelectQuery("select * from Win32_BaseBoard");
            using (var searcher = new ManagementObjectSearcher(manObjCtrl, selectQuery))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (ManagementBaseObject resultObject in resultCollection)
                    {
                        var wmiSearchResult = (ManagementObject)resultObject;
                        foreach (PropertyData resultProperties in wmiSearchResult.Properties)
                        {
                            if (resultProperties.Value != null)
                            {
                                switch (resultProperties.Name)
                                {
                                    case "Manufacturer":
                                        manufacturer = resultProperties.Value.ToString();
                                        break;
                                    case "Product":
                                        product = resultProperties.Value.ToString();
                                        break;
                                    case "SerialNumber":
                                        serialNumber = resultProperties.Value.ToString();
                                        break;
                                    case "Version":
                                        versija = resultProperties.Value.ToString();
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return (manufacturer + "," + product + "," + versija + "," + serialNumber).Replace("/", "").Replace("|", "");
        }

        /// <summary>
        /// Comma-joins Name, NumberOfCores, L2CacheSize, L3CacheSize and ProcessorId; when several
        /// processor objects are returned, each overwrites the variables, so the last one
        /// enumerated supplies the values.
        /// </summary>
        private string GetProcessorID()
        {
            string name = "";
            string numberOfCores = "";
            string l2CacheSize = "";
            string l3CacheSize = "";
            string processorID = "";
            var manObjCtrl = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            var selectQuery = new SelectQuery("select * from Win32_Processor");
            using (var searcher = new ManagementObjectSearcher(manObjCtrl, selectQuery))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (ManagementBaseObject resultObject in resultCollection)
                    {
                        var wmiSearchResult = (ManagementObject)resultObject;
                        foreach (PropertyData resultProperties in wmiSearchResult.Properties)
                        {
                            if (resultProperties.Value != null)
                            {
                                switch (resultProperties.Name)
                                {
                                    case "Name":
                                        name = resultProperties.Value.ToString();
                                        break;
                                    case "NumberOfCores":
                                        numberOfCores = resultProperties.Value.ToString();
                                        break;
                                    case "L2CacheSize":
                                        l2CacheSize = resultProperties.Value.ToString();
                                        break;
                                    case "L3CacheSize":
                                        l3CacheSize = resultProperties.Value.ToString();
                                        break;
                                    case "ProcessorId":
                                        processorID = resultProperties.Value.ToString();
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return (name + "," + numberOfCores + "," + l2CacheSize + "," + l3CacheSize + "," + processorID).Replace("/", "").Replace("|", "");
        }
        /// <summary>
        /// Limited to the disk with Index 0; the result is "Model,SerialNumber", or just "," when
        /// no such disk or properties are found.
        /// </summary>
        private string GetHDD_ID()
        {
            string serialNumber = "";
            string model = "";
            var manObjCtrl = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            var selectQuery = new SelectQuery("select * from Win32_DiskDrive Where Index = 0");
            using (var searcher = new ManagementObjectSearcher(manObjCtrl, selectQuery))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (ManagementBaseObject resultObject in resultCollection)
                    {
                        var wmiSearchResult = (ManagementObject)resultObject;
                        foreach (PropertyData resultProperties in wmiSearchResult.Properties)
                        {
                            if (resultProperties.Value != null)
                            {
                                switch (resultProperties.Name)
                                {
                                    case "SerialNumber":
                                        serialNumber = resultProperties.Value.ToString();
                                        break;
                                    case "Model":
                                        model = resultProperties.Value.ToString();
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return (model + "," + serialNumber).Replace("/", "").Replace("|", "");
        }
        /// <summary>
        /// Only adapters with IP enabled are considered, and when several qualify the last one
        /// enumerated wins, so enabling, disabling or reordering adapters can change this value and
        /// with it the whole fingerprint.
        /// </summary>
        private string GetMACaddress()
        {
            string MACAddress = "";
            var manObjCtrl = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\cimv2");
            var selectQuery = new SelectQuery("select * from Win32_NetworkAdapterConfiguration Where IPEnabled = true");
            using (var searcher = new ManagementObjectSearcher(manObjCtrl, selectQuery))
            {
                using (ManagementObjectCollection resultCollection = searcher.Get())
                {
                    foreach (ManagementBaseObject resultObject in resultCollection)
                    {
                        var wmiSearchResult = (ManagementObject)resultObject;
                        foreach (PropertyData resultProperties in wmiSearchResult.Properties)
                        {
                            if (resultProperties.Value != null && resultProperties.Name == "MACAddress")
                            {
                                MACAddress = resultProperties.Value.ToString();
                                break;
                            }
                        }
                    }
                }
            }
            return MACAddress.Replace("/", "").Replace("|", "");
        }

        #region Methods
        /// <summary>
        /// Joins six '/'-separated fields: current fingerprint, stored fingerprint, last key
        /// number, days left, first-run date and total days. They are encrypted with the u pair
        /// rather than the m pair used for subscription codes. mvar_PreviousMachineID must already
        /// be set by InitializeLicense or Subscribe, otherwise calling ToString on null throws.
        /// </summary>
        public string GetRequestCode()
        {
            byte[] key, iv;
            key = uKey;
            iv = uIV;
            return Encrypt(mvar_MachineID.ToString() + "/" + mvar_PreviousMachineID.ToString() + "/" + mvar_LastKeyNumber.ToString() +
                "/" + mvar_SubscriptionDaysLeft.ToString() + "/" + mvar_FirstRunDate +
                "/" + mvar_SubscriptionAllDays.ToString(), key, iv);
        }

        /// <summary>
        /// Shared error dialog for every path where mvar_SecurityProblem is set.
        /// </summary>
        private void ShowSubscriptionSecurityMessage()
        {
            _ = MessageBox.Show("Problemos su \"" + AppName + "\" prenumeratos apsauga. Programa sustabdyta.", "Prenumeratos apsauga",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await and the POST finishes
        /// later; only HttpRequestException is caught here, so other exceptions surface on the
        /// synchronization context.
        /// </summary>
        private async void UpdateLicenseInfoOnServer()
        {
            if (mvar_EnableHttpRequest)
            {
                try
                {
                    // If a stored date fails to parse as yyyyMMdd, the out value is
                    // DateTime.MinValue and that value is sent, reformatted as yyyy-MM-dd.
                    _ = DateTime.TryParseExact(mvar_FirstRunDate, "yyyyMMdd", null, DateTimeStyles.AdjustToUniversal, out DateTime firstrundate);
                    _ = DateTime.TryParseExact(mvar_LastKeyActivationDate, "yyyyMMdd", null, DateTimeStyles.AdjustToUniversal, out DateTime lastkeyactivationdate);
                    var firstrundate2 = firstrundate.ToString("yyyy-MM-dd");
                    var lastkeyactivationdate2 = lastkeyactivationdate.ToString("yyyy-MM-dd");

                    // Form fields: app name, machine name, the five fingerprint parts, both dates,
                    // the three counters and "1" or "0" for IsActive.
                    var values = new[]
                    {
                            new KeyValuePair<string, string>("appname", AppName),
                            new KeyValuePair<string, string>("machinename", Environment.MachineName),
                            new KeyValuePair<string, string>("baseboardid", mvar_MachineID.BaseBoardID),
                            new KeyValuePair<string, string>("hddid", mvar_MachineID.HddID),
                            new KeyValuePair<string, string>("processorid", mvar_MachineID.ProcessorID),
                            new KeyValuePair<string, string>("smbiosid", mvar_MachineID.SmbiosID),
                            new KeyValuePair<string, string>("macaddress", mvar_MachineID.MacAddress),
                            new KeyValuePair<string, string>("firstrundate", firstrundate2),
                            new KeyValuePair<string, string>("lastkeyactivationdate", lastkeyactivationdate2),
                            new KeyValuePair<string, string>("lastkeynumber", mvar_LastKeyNumber.ToString()),
                            new KeyValuePair<string, string>("subscriptionalldays", mvar_SubscriptionAllDays.ToString()),
                            new KeyValuePair<string, string>("subscriptiondaysleft", mvar_SubscriptionDaysLeft.ToString()),
                            new KeyValuePair<string, string>("isactive", mvar_IsActive ? "1" : "0")
                    };

                    var content = new FormUrlEncodedContent(values);

                    byte[] byteArray = Encoding.ASCII.GetBytes(mvar_UpdateLicenseInfoOnServerPHPauthorization);
                    // The header is set on the shared client's defaults, so it applies to every
                    // later request through that client; the configured credential string is
                    // ASCII-encoded and Base64-wrapped as Basic requires.
                    LicenseServerHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                    var response = await LicenseServerHttpClient.PostAsync(mvar_UpdateLicenseInfoOnServerPHPaddress, content);

                    // The status is read and discarded, so a non-success response produces no
                    // message.
                    _ = response.IsSuccessStatusCode;
                }
                catch (HttpRequestException ex)
                {
                    // Only transport-level failures raised as HttpRequestException reach this
                    // dialog.
                    _ = MessageBox.Show(ex.Message + "\n" + ex.InnerException.ToString(), "Prenešimas", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// The loop runs at most twice. When the Subscription subkey is missing but the application
        /// key exists, the first pass creates the subkey with initial values and the second pass
        /// reads them back like a normal start. When the application key itself is missing, nothing
        /// is created and a security problem is flagged.
        /// </summary>
        public void InitializeLicense()
        {
            // Atidaromas svetainės sukurtas slaptoj Windows dalis, čia saugomi duomenys apie licenzijos
            // pagrindinius duomenis. Jei šios dalies nėra, ji sukuriama.
            var regkey = Registry.CurrentUser.OpenSubKey("Software", true);

            // Stays 0 unless the stored fingerprint matches this computer, so on a different
            // machine the license always ends up inactive.
            int SubscriptionDaysLeftint = 0;
            while (true)
            {
                RegistryKey RegKey_AppLicenseRegistryKeyName = regkey.OpenSubKey(mvar_AppRegistryPath + "\\" + mvar_AppLicenseRegistryKeyName, true);
                // Licenzijos duomenys užšifruoti, todėl skaitant juos iš registry dekoduojami
                if (RegKey_AppLicenseRegistryKeyName != null)
                {
                    // Registre egzistuoja licenzijos duomenų dalis, ji tikrinama kaip užšifruota
                    try
                    {
                        // A missing or corrupt value throws in Decrypt, in Convert.ToInt32 or in a
                        // string cast, and the catch below handles every such case the same way.
                        mvar_PreviousMachineID = new MachineID(Decrypt((string)RegKey_AppLicenseRegistryKeyName.GetValue("P2", ""), mKey, mIV));
                        mvar_LastKeyNumber = Convert.ToInt32(Decrypt((string)RegKey_AppLicenseRegistryKeyName.GetValue("P3", ""), mKey, mIV));
                        mvar_SubscriptionDaysLeft = Convert.ToInt32(Decrypt((string)RegKey_AppLicenseRegistryKeyName.GetValue("P4", ""), mKey, mIV));
                        mvar_FirstRunDate = (string)RegKey_AppLicenseRegistryKeyName.GetValue("P5", "00010101");
                        if (mvar_FirstRunDate != "00010101")
                        {
                            mvar_FirstRunDate = Decrypt(mvar_FirstRunDate, mKey, mIV);
                        }
                        // P5 is decrypted here as the yyyyMMdd first-run date that GetRequestCode
                        // sends and Subscribe compares.
                        mvar_FirstRunDate = Decrypt((string)RegKey_AppLicenseRegistryKeyName.GetValue("P5", "20000101"), mKey, mIV);
                        // If P6 were absent, the default is a boxed int, the string cast throws
                        // and the catch flags a security problem.
                        mvar_SubscriptionAllDays = Convert.ToInt32(Decrypt((string)RegKey_AppLicenseRegistryKeyName.GetValue("P6", 0), mKey, mIV));
                        // P7 only exists once a key has been accepted, hence the unencrypted
                        // sentinel default that is kept as-is rather than passed to Decrypt.
                        mvar_LastKeyActivationDate = (string)RegKey_AppLicenseRegistryKeyName.GetValue("P7", "00010101");
                        if (mvar_LastKeyActivationDate != "00010101")
                        {
                            mvar_LastKeyActivationDate = Decrypt(mvar_LastKeyActivationDate, mKey, mIV);
                        }

                        MachineID CurrentMachineData = mvar_MachineID;

                        if (CurrentMachineData.IsEqual(mvar_PreviousMachineID))
                        {
                            // Licenzija bandoma atnaujinti
                            _ = DateTime.TryParseExact(Decrypt((string)RegKey_AppLicenseRegistryKeyName.GetValue("P1", ""), mKey, mIV), "yyyyMMdd", null, DateTimeStyles.AdjustToUniversal, out DateTime dt);
                            var today = DateTime.Today;
                            var difference = today.Subtract(dt);
                            // Math.Abs makes a clock set backwards count as elapsed days too.
                            // Example: 10 days left and P1 three days ago leaves 7; an unparsable
                            // P1 becomes DateTime.MinValue, giving a huge difference that clamps
                            // to 0.
                            int Difference = Math.Abs(difference.Days);
                            mvar_SubscriptionDaysLeft -= Difference; // Apskaičiuojama, kiek dienų praėjo nuo paskutinio karto

                            if (mvar_SubscriptionDaysLeft < 0)
                            {
                                mvar_SubscriptionDaysLeft = 0;
                            }

                            SubscriptionDaysLeftint = mvar_SubscriptionDaysLeft;
                        }
                        // Nustatomas licenzijos būvis 
                        if (SubscriptionDaysLeftint > 0)
                        {
                            // Active only on a matching machine with at least one day left.
                            mvar_IsActive = true;
                        }
                        else if (SubscriptionDaysLeftint <= 0)
                        {
                            mvar_IsActive = false;
                        }
                        // Išsaugoma atsnaujinta prenumeratos datą


                        RegKey_AppLicenseRegistryKeyName.SetValue("P4", Encrypt(mvar_SubscriptionDaysLeft.ToString(), mKey, mIV));
                        // P4 and P1 are rewritten on every start, so the next start only subtracts
                        // days counted from today; on a mismatched machine P4 keeps the value it
                        // had before.
                        var today2 = DateTime.Today;
                        string dt4;
                        dt4 = Encrypt(today2.ToString("yyyyMMdd"), mKey, mIV);
                        RegKey_AppLicenseRegistryKeyName.SetValue("P1", dt4, RegistryValueKind.String);
                        // The upload is started without being awaited, after the registry key has
                        // been closed.
                        regkey.Close();
                        UpdateLicenseInfoOnServer();
                    }
                    catch
                    {
                        // Neteisingas užšifravimo raktas
                        mvar_IsActive = false;
                        // Returns directly, so unlike the missing-application-key case the message
                        // at the end is not shown here; it appears when ShowSubscriptionDialog or
                        // Subscribe is called later.
                        regkey.Close();
                        mvar_SecurityProblem = true; ;
                        return;
                    }
                    // A successful read ends the loop.
                    break;
                }
                else
                {
                    // Registre neegzistuoja licenzijos duomenų dalis, ji tikrinama kaip neužšifruota
                    RegistryKey RegKey_AppRegistryPath = regkey.OpenSubKey(mvar_AppRegistryPath, true);
                    // The application key has to exist already; this method only creates the
                    // Subscription subkey beneath it.
                    if (RegKey_AppRegistryPath != null)
                    {
                        // Įrašo, kad programa jau naudota, nėra,
                        // sukurianta slapta licenzijos duomenų dalis registry ir sukuriami pradiniai jos laukai
                        RegistryKey rk = RegKey_AppRegistryPath.CreateSubKey(mvar_AppLicenseRegistryKeyName);
                        string dt1;
                        var today3 = DateTime.Today;
                        // Initial values: P1 and P5 are today, P2 is this fingerprint, and P3, P4
                        // and P6 are "0"; P7 is not written. With 0 days left, the second pass
                        // marks the license inactive.
                        dt1 = Encrypt(today3.ToString("yyyyMMdd"), mKey, mIV);
                        string mID;
                        mID = Encrypt(mvar_MachineID.ToString(), mKey, mIV);
                        string LKN;
                        LKN = Encrypt("0", mKey, mIV);
                        string SDL;
                        SDL = Encrypt("0", mKey, mIV);

                        string FRD;
                        var today = DateTime.Today;
                        FRD = Encrypt(today.ToString("yyyyMMdd"), mKey, mIV);

                        string SAD;
                        SAD = Encrypt("0", mKey, mIV);
                        rk.SetValue("P1", dt1, RegistryValueKind.String);
                        rk.SetValue("P2", mID, RegistryValueKind.String);
                        rk.SetValue("P3", LKN, RegistryValueKind.String);
                        rk.SetValue("P4", SDL, RegistryValueKind.String);
                        rk.SetValue("P5", FRD, RegistryValueKind.String);
                        rk.SetValue("P6", SAD, RegistryValueKind.String);

                        // No break follows, so the loop's next pass opens the new subkey and reads
                        // it.
                        Registry.CurrentUser.Close();
                    }
                    else
                    {
                        mvar_IsActive = false;
                        regkey.Close();
                        mvar_SecurityProblem = true;
                        // Leaves the loop so the error message below is shown.
                        break;
                    }

                }
            }

            if (mvar_SecurityProblem)
            {
                ShowSubscriptionSecurityMessage();
            }
            else
            {
                // Shows the info dialog whenever 5 or fewer days remain, including 0, which covers
                // a first run, another machine and an expired subscription.
                if (SubscriptionDaysLeftint <= 5)
                {
                    ShowSubscriptionInfo(SubscriptionDaysLeftint);
                }
            }
        }

        /// <summary>
        /// Shown non-modally, so InitializeLicense returns without waiting for the dialog.
        /// </summary>
        private void ShowSubscriptionInfo(int SubscriptionDaysLeftint)
        {
            var SubscriptionInfoDialog = new Dlg_SubscriptionInfo(SubscriptionDaysLeftint, AppName, SubscriptionCommandName);
            SubscriptionInfoDialog.Show();
        }

        #endregion

        #region Properties
        /// <summary>
        /// False until InitializeLicense or an accepted Subscribe sets it.
        /// </summary>
        public bool IsActive => mvar_IsActive;
        public BuyerData Buyer { get; set; }
        public string AppName { get; }
        public string Message3PartApp { get; }
        public string SubscriptionCommandName { get; }
        public string ActivityDetailsCommandName { get; }
        #endregion

        /// <summary>
        /// Derived in the constructor: mKey and mIV for registry values and subscription codes,
        /// uKey and uIV for request codes.
        /// </summary>
        byte[] mKey;
        byte[] mIV;
        byte[] uKey;
        byte[] uIV;

        /// <summary>
        /// The title uses the days left as computed by InitializeLicense or raised by the last
        /// accepted key.
        /// </summary>
        public void ShowSubscriptionDialog()
        {
            if (!mvar_SecurityProblem)
            {
                var SubscriptionDialog = new Dlg_License(this)
                {
                    Title = "\"" + AppName + "\" prenumerata (liko " + mvar_SubscriptionDaysLeft.ToString() + " d.)"
                };
                SubscriptionDialog.Show();
            }
            else
            {
                ShowSubscriptionSecurityMessage();
            }
        }

        /// <summary>
        /// A code decrypts with the m pair into '/' fields: fingerprint, key number, days, and an
        /// optional fourth first-run date as an integer. It is accepted only if all three checks
        /// below pass. Example: with last key 4 and 3 days left, a code for key 5 and 30 days gives
        /// 33 days left and adds 30 to the total; reusing key 5 then fails.
        /// </summary>
        public void Subscribe(string SubscribeCode)
        {
            if (!mvar_SecurityProblem)
            {
                bool KeyAccepted;
                KeyAccepted = false;
                try
                {
                    // The subkey is opened directly; if it is missing this is null, and the
                    // SetValue calls below throw into the catch, which rejects the key.
                    RegistryKey RegKey_License = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey(mvar_AppRegistryPath + "\\" + mvar_AppLicenseRegistryKeyName, true);
                    // License code decoding
                    string[] values;
                    values = Decrypt(SubscribeCode, mKey, mIV).Split('/');

                    // A code with fewer than three fields throws IndexOutOfRangeException here,
                    // and the catch turns that into a rejection.
                    var RegisteredMachineID = new MachineID(values[0]);
                    int RegisteredKeyNumber, RecievedSubscruptionDays;
                    // NumberStyles.None rejects signs, spaces and separators, so "-5" or " 5"
                    // parse to 0, and a key number of 0 is not greater than a stored key number
                    // that is 0 or more.
                    _ = int.TryParse(values[1], NumberStyles.None, CultureInfo.InvariantCulture, out RegisteredKeyNumber);
                    _ = int.TryParse(values[2], NumberStyles.None, CultureInfo.InvariantCulture, out RecievedSubscruptionDays);

                    int RegisteredSubscruptionDays;
                    RegisteredSubscruptionDays = 0;
                    _ = int.TryParse(mvar_FirstRunDate, NumberStyles.None, CultureInfo.InvariantCulture, out int CurrentFirstRunDate);

                    // Without a fourth field the value stays 0, so the check below passes only if
                    // mvar_FirstRunDate also parses to 0 or fails to parse.
                    if (values.Length == 4)
                    {
                        _ = int.TryParse(values[3], NumberStyles.None, CultureInfo.InvariantCulture, out RegisteredSubscruptionDays);
                    }

                    if (mvar_MachineID.IsEqual(RegisteredMachineID) && RegisteredSubscruptionDays == CurrentFirstRunDate && RegisteredKeyNumber > mvar_LastKeyNumber)
                    {
                        // P1 and P7 become today, and P2, P3, P4 and P6 are rewritten while P5
                        // stays untouched; setting P1 makes the next InitializeLicense count
                        // elapsed days from this activation.
                        mvar_PreviousMachineID = mvar_MachineID;
                        mvar_LastKeyNumber = RegisteredKeyNumber;
                        mvar_SubscriptionDaysLeft = mvar_SubscriptionDaysLeft + RecievedSubscruptionDays;
                        mvar_SubscriptionAllDays = mvar_SubscriptionAllDays + RecievedSubscruptionDays;
                        var today = DateTime.Today;
                        mvar_LastKeyActivationDate = today.ToString("yyyyMMdd");
                        string d;
                        d = Encrypt(mvar_LastKeyActivationDate, mKey, mIV);
                        RegKey_License.SetValue("P1", d, RegistryValueKind.String);
                        RegKey_License.SetValue("P2", Encrypt(mvar_PreviousMachineID.ToString(), mKey, mIV), RegistryValueKind.String);
                        RegKey_License.SetValue("P3", Encrypt(mvar_LastKeyNumber.ToString(), mKey, mIV), RegistryValueKind.String);
                        RegKey_License.SetValue("P4", Encrypt(mvar_SubscriptionDaysLeft.ToString(), mKey, mIV), RegistryValueKind.String);
                        RegKey_License.SetValue("P6", Encrypt(mvar_SubscriptionAllDays.ToString(), mKey, mIV), RegistryValueKind.String);
                        RegKey_License.SetValue("P7", d, RegistryValueKind.String);

                        RegKey_License.Close();
                        _ = MessageBox.Show("Programos \"" + AppName + "\" prenumerata pratęsta " + RecievedSubscruptionDays.ToString() +
                            " d." + Environment.NewLine +
                            "Iš viso likę " + mvar_SubscriptionDaysLeft.ToString() + " d. prenumeratos", "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        KeyAccepted = true;
                        mvar_IsActive = true;
                    }
                }
                catch
                {
                    // Any failure, from decryption, field count or the registry, ends as a
                    // rejected key.
                    KeyAccepted = false;
                }
                if (!KeyAccepted)
                {
                    _ = MessageBox.Show("Negaliu pratęsti programos \"" + AppName + "\" prenumeratos ", "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    // The state is uploaded only after an accepted key.
                    UpdateLicenseInfoOnServer();
                }
            }
            else
            {
                ShowSubscriptionSecurityMessage();
            }
        }


    }
}
