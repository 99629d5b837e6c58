/*
 * Wraps the CodeMeter API to find license boxes, read the product entries stored under a firm
 * code, and exchange remote context and update files. Each instance opens a CodeMeter handle in
 * its constructor with whatever box mask and serial CodeMeterAccess holds at that moment, and its
 * finalizer releases that handle. getBoxes enumerates the attached boxes and returns new
 * instances, each carrying the CmBoxInfo and firm code that matched. CheckDongleFAC and
 * FillDongleInformations read that box's contents, so CodeMeterBoxInfo must be set first;
 * FillDongleInformations also publishes its result through FirmCodeItems. IsLocked becomes true
 * when a scanned entry reports a firm access counter of zero.
 */
namespace NASDongle
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class SiCASDongle
    {
        /// <summary>
        /// Values read from one product entry of a box. Time fields that the entry does not carry
        /// keep the DateTime default, DateTime.MinValue, and FillDongleInformations relies on that
        /// when it compares expiration with the end of the usage period.
        /// </summary>
        public struct ProductItem
        {
            public int ProductCode { get; set; }
            public int FirmAccessCounter { get; set; }
            public string Text { get; set; }

            /// <summary>
            /// TextColi is filled from the first entry-data scan. bColiExist is set when SetPios
            /// has any bit at or above 0x8000. bIsColiComponent is set when the text found equals
            /// "Component", and such products are left out of the list.
            /// </summary>
            public string TextColi { get; set; }
            public bool bColiExist { get; set; }
            public bool bIsColiComponent { get; set; }

            public int LicenseQuantity { get; set; }
            public int UnitCounter { get; set; }
            public DateTime ExpirationTime { get; set; }
            public DateTime EarliestExpirationTime { get; set; }
            public DateTime ActivationTime { get; set; }
            public DateTime UsagePeriodStartTime { get; set; }
            public DateTime UsagePeriodEndTime { get; set; }
            /// <summary>
            /// Length of the usage period in seconds. It is added to UsagePeriodStartTime to give
            /// UsagePeriodEndTime.
            /// </summary>
            public int UsagePeriodLifeTime { get; set; }
        }

        /// <summary>
        /// Groups the products read under one firm code. Products must be created before items are
        /// added, and FillDongleInformations does this.
        /// </summary>
        public struct FirmCodeItem
        {
            public int FirmCode { get; set; }
            public string Text { get; set; }
            public List<ProductItem> Products { get; set; }
        }

        #region VARIABLES

        /// <summary>
        /// Firm code used by getBoxes and CheckDongleFAC. It stays 0 when the instance is built
        /// with the box mask and serial constructor.
        /// </summary>
        private uint EvvovikFirmCode;
        /// <summary>
        /// Working copy filled by FillDongleInformations. It is a struct, so assigning it to
        /// FirmCodeItems copies the fields, but both copies refer to the same Products list.
        /// </summary>
        private FirmCodeItem FirmCodeIt;

        private CodeMeter.Api CodeMeterApi = new CodeMeter.Api();
        /// <summary>
        /// Holds the box selection that the BoxMask and Serialnumber properties read and write. It
        /// is the access data passed to CmAccess in the constructors and in getFileBuffer.
        /// </summary>
        private CodeMeter.CmAccess CodeMeterAccess = new CodeMeter.CmAccess();
        /// <summary>
        /// Handle opened by the constructor. It is used for box enumeration and content queries,
        /// and the finalizer releases it.
        /// </summary>
        private CodeMeter.HCMSysEntry CodeMeterHCMSysEntry = new CodeMeter.HCMSysEntry();

        #endregion

        public FirmCodeItem FirmCodeItems { get; set; }

        #region CONSTRUCTOR

        /// <summary>
        /// The mask and serial are written into CodeMeterAccess before CmAccess runs, so the handle
        /// is opened for that box.
        /// </summary>
        public SiCASDongle(ushort DongleBoxMask, uint DongleSerial)
        {
            BoxMask = DongleBoxMask;
            Serialnumber = DongleSerial;

            CodeMeterHCMSysEntry = CodeMeterApi.CmAccess(CodeMeter.CmAccessOption.Default, CodeMeterAccess);
        }

        /// <summary>
        /// No box selection is set here, so CmAccess gets a freshly created CmAccess object.
        /// </summary>
        public SiCASDongle(uint _evvovikFirmCode)
        {
            EvvovikFirmCode = _evvovikFirmCode;

            CodeMeterHCMSysEntry = CodeMeterApi.CmAccess(CodeMeter.CmAccessOption.Default, CodeMeterAccess);
        }

        #endregion

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, so the handle is released at
        /// a time the caller does not control.
        /// </summary>
        ~SiCASDongle()
        {
            CodeMeterApi.CmRelease(CodeMeterHCMSysEntry);
        }

        #region PROPERTIES NONGUI

        /// <summary>
        /// Reads and writes go straight through CodeMeterAccess.BoxInfo. Setting it after
        /// construction does not reopen the handle; it only changes the access data used by later
        /// CmAccess calls.
        /// </summary>
        public ushort BoxMask
        {
            get { return CodeMeterAccess.BoxInfo.BoxMask; }
            set { CodeMeterAccess.BoxInfo.BoxMask = (ushort)value; }
        }

        public UInt32 Serialnumber
        {
            get { return CodeMeterAccess.BoxInfo.SerialNumber; }
            set { CodeMeterAccess.BoxInfo.SerialNumber = value; }
        }

        /// <summary>
        /// Reset to false at the start of CheckDongleFAC and FillDongleInformations. It is set to
        /// true when any scanned entry has FirmAccessCounter 0.
        /// </summary>
        public bool IsLocked { get; set; }

        #endregion

        /// <summary>
        /// Identifies the box whose contents CheckDongleFAC and FillDongleInformations query.
        /// getBoxes sets it on each instance it returns.
        /// </summary>
        public CodeMeter.CmBoxInfo CodeMeterBoxInfo { get; set; }

        #region GET_BOXES
        /// <summary>
        /// Each box is asked for entries under EvvovikFirmCode first. Only when that set is empty
        /// and isAllLicenseTest is true is TestFirmCode tried. The returned instance is built with
        /// whichever firm code matched, so its later CheckDongleFAC reads under that code. A box is
        /// added at most once, and boxes matching neither code are dropped.
        /// </summary>
        public List<SiCASDongle> getBoxes(bool isAllLicenseTest, uint TestFirmCode)
        {
            List<SiCASDongle> lDongle = new List<SiCASDongle>();
            CodeMeter.CmBoxInfo[] arrCodeMeterBoxInfo = new CodeMeter.CmBoxInfo[100];

            arrCodeMeterBoxInfo = CodeMeterApi.CmGetBoxes(CodeMeterHCMSysEntry, CodeMeter.CmGetBoxesOption.DefaultBoxes);

            // A null or empty box list yields an empty result list.
            if ((arrCodeMeterBoxInfo != null) && (arrCodeMeterBoxInfo.Length > 0))
            {
                for (int i = 0; i <= arrCodeMeterBoxInfo.Length - 1; i++)
                {
                    // Entries with serial number 0 are skipped without querying their contents.
                    if (arrCodeMeterBoxInfo[i].SerialNumber != 0)
                    {
                        CodeMeter.CmBoxEntry[] _boxEntry = CodeMeterApi.CmGetBoxContents(CodeMeterHCMSysEntry,
                                                                                          CodeMeter.CmGetBoxContentsOption.Default,
                                                                                          EvvovikFirmCode, arrCodeMeterBoxInfo[i]
                                                                                          );
                        if (_boxEntry.Length > 0)
                        {
                            // The new instance's constructor opens its handle before the object
                            // initializer sets BoxMask and Serialnumber, so these values only
                            // reach later CmAccess calls on it.
                            lDongle.Add(new SiCASDongle(EvvovikFirmCode) { BoxMask = arrCodeMeterBoxInfo[i].BoxMask, Serialnumber = arrCodeMeterBoxInfo[i].SerialNumber, CodeMeterBoxInfo = arrCodeMeterBoxInfo[i] });
                        }
                        else
                        {
                            if (isAllLicenseTest)
                            {
                                _boxEntry = CodeMeterApi.CmGetBoxContents(CodeMeterHCMSysEntry,
                                                   CodeMeter.CmGetBoxContentsOption.Default,
                                                   TestFirmCode, arrCodeMeterBoxInfo[i]
                                                   );
                                if (_boxEntry.Length > 0)
                                {
                                    lDongle.Add(new SiCASDongle(TestFirmCode) { BoxMask = arrCodeMeterBoxInfo[i].BoxMask, Serialnumber = arrCodeMeterBoxInfo[i].SerialNumber, CodeMeterBoxInfo = arrCodeMeterBoxInfo[i] });
                                }
                            }
                        }
                    }
                }
            }

            return lDongle;
        }
        #endregion

        #region CHECK_DONGLE_FAC
        /// <summary>
        /// Lighter pass than FillDongleInformations. For each entry under EvvovikFirmCode it opens
        /// product access with NoUserLimit and Force, and it reads only FirmAccessCounter, in order
        /// to set IsLocked. The ProductItem it builds is not stored.
        /// </summary>
        public void CheckDongleFAC()
        {
            IsLocked = false; 
            uint FirmCode = EvvovikFirmCode;

            // Uses CodeMeterBoxInfo, so the instance should come from getBoxes or have that
            // property set.
            CodeMeter.CmBoxEntry2[] _boxEntry2 = CodeMeterApi.CmGetBoxContents2(CodeMeterHCMSysEntry,
                                                                                CodeMeter.CmGetBoxContentsOption.Default,
                                                                                FirmCode, CodeMeterBoxInfo
                                                                                );
            if (_boxEntry2.Length > 0)
            {
                for (int iPos = 0; iPos < _boxEntry2.Length; iPos++)
                {
                    CodeMeter.CmAccess cmAccess = new CodeMeter.CmAccess();
                    cmAccess.Ctrl = CodeMeter.CmAccess.Option.NoUserLimit | CodeMeter.CmAccess.Option.Force;
                    cmAccess.FirmCode = FirmCode;
                    cmAccess.ProductCode = _boxEntry2[iPos].ProductCode;
                    cmAccess.BoxInfo = CodeMeterBoxInfo;
                    CodeMeterApi.CmAccess(CodeMeter.CmAccessOption.Default, cmAccess);

                    ProductItem ProdIt = new ProductItem();
                    ProdIt.ProductCode = (int)_boxEntry2[iPos].ProductCode;
                    ProdIt.FirmAccessCounter = (int)_boxEntry2[iPos].FirmAccessCounter;

                    if (ProdIt.FirmAccessCounter == 0)
                    {
                        IsLocked = true;
                    }
                }
            }
        }
        #endregion

        #region CHECK_DONGLE_FIRM_VERSION
        /// <summary>
        /// Returns true when the box firmware is older than checkVersion. Example: firmware 2.1
        /// against 2.2 gives true, and 3.0 against 2.2 gives false. If CmGetInfo returns null, the
        /// version stays at 0.0, so any checkVersion above 0.0 gives true.
        /// </summary>
        public bool CheckDongleFirmwareVersion(Version checkVersion)
        {
            CodeMeter.CmBoxInfo arrCodeMeterBoxInfo = new CodeMeter.CmBoxInfo();
            Version DongleFirmwareVersion = new Version();
            arrCodeMeterBoxInfo = (CodeMeter.CmBoxInfo)CodeMeterApi.CmGetInfo(CodeMeterHCMSysEntry, CodeMeter.CmGetInfoOption.BoxInfo);
            if (arrCodeMeterBoxInfo != null)
            {
                DongleFirmwareVersion = new Version((int)arrCodeMeterBoxInfo.MajorVersion, (int)arrCodeMeterBoxInfo.MinorVersion);
            }

            return (DongleFirmwareVersion < checkVersion);
        }
        #endregion

        #region FILL_DONGLE_INFORMATIONS
        /// <summary>
        /// Reads every entry of the current box under FirmCode into FirmCodeIt and copies it to
        /// FirmCodeItems. Without doRefresh an existing list is kept, so calling again with
        /// doRefresh false appends to it.
        /// </summary>
        public void FillDongleInformations(UInt32 FirmCode, bool doRefresh)
        {
            IsLocked = false;
            // A fresh item is started on the first call, when Products is still null, or whenever
            // doRefresh is true.
            if (FirmCodeIt.Products == null | doRefresh)
            {
                FirmCodeIt = new FirmCodeItem();
                FirmCodeIt.Products = new List<ProductItem>();
            }

            CodeMeter.CmBoxEntry2[] _boxEntry2 = CodeMeterApi.CmGetBoxContents2(CodeMeterHCMSysEntry, CodeMeter.CmGetBoxContentsOption.Default, FirmCode, CodeMeterBoxInfo);

            // When the box has no entries for FirmCode, the item keeps its previous firm code and
            // products, and it is still published at the end.
            if (_boxEntry2.Length > 0)
            {
                FirmCodeIt.FirmCode = (int)FirmCode;
                // The firm text comes from the first entry and serves later as the fallback
                // product text.
                FirmCodeIt.Text = _boxEntry2[0].FirmItemText;

                for (int iPos = 0; iPos < _boxEntry2.Length; iPos++)
                {
                    CodeMeter.CmAccess cmAccess = new CodeMeter.CmAccess();
                    cmAccess.Ctrl = CodeMeter.CmAccess.Option.NoUserLimit | CodeMeter.CmAccess.Option.Force;
                    cmAccess.FirmCode = FirmCode;
                    cmAccess.ProductCode = _boxEntry2[iPos].ProductCode;
                    cmAccess.BoxInfo = CodeMeterBoxInfo;
                    // A per-product handle is needed because the EntryData query below reads the
                    // data of that one product.
                    CodeMeter.HCMSysEntry _hCmSysEntry = CodeMeterApi.CmAccess(CodeMeter.CmAccessOption.Default, cmAccess);

                    // Entries without the EntryData flag are skipped entirely. They never set
                    // IsLocked and are never added.
                    if ((_boxEntry2[iPos].SetPios & (uint)CodeMeter.CmEntryDataPio.SetPio_EntryData) != 0)
                    {
                        CodeMeter.CmEntryData[] _entryData = (CodeMeter.CmEntryData[])CodeMeterApi.CmGetInfo(_hCmSysEntry, CodeMeter.CmGetInfoOption.EntryData);

                        ProductItem ProdIt = new ProductItem();
                        ProdIt.ProductCode = (int)_boxEntry2[iPos].ProductCode;
                        ProdIt.TextColi = "";
                        ProdIt.bColiExist = false;
                        ProdIt.bIsColiComponent = false;
                        ProdIt.FirmAccessCounter = (int)_boxEntry2[iPos].FirmAccessCounter;

                        if (ProdIt.FirmAccessCounter == 0)
                        {
                            IsLocked = true;
                        }

                        if ((_boxEntry2[iPos].SetPios & (uint)CodeMeter.CmEntryDataPio.SetPio_UnitCounter) != 0)
                        {
                            ProdIt.UnitCounter = (int)_boxEntry2[iPos].UnitCounter;
                        }

                        if ((_boxEntry2[iPos].SetPios & (uint)CodeMeter.CmEntryDataPio.SetPio_UsagePeriod) != 0)
                        {
                            // The start time is rebuilt from its broken-down fields. The end time
                            // is the start plus the lifetime in seconds; for example, a lifetime
                            // of 86400 puts the end one day after the start.
                            if (_boxEntry2[iPos].UsagePeriodStartTime.SecondsSince01_01_2000 > 0) // started
                            {
                                ProdIt.UsagePeriodLifeTime = (int)_boxEntry2[iPos].UsagePeriodLifeTime;
                                DateTime startTime = new DateTime((int)_boxEntry2[iPos].UsagePeriodStartTime.Year,
                                                                  (int)_boxEntry2[iPos].UsagePeriodStartTime.Month,
                                                                  (int)_boxEntry2[iPos].UsagePeriodStartTime.Day,
                                                                  (int)_boxEntry2[iPos].UsagePeriodStartTime.Hours,
                                                                  (int)_boxEntry2[iPos].UsagePeriodStartTime.Minutes,
                                                                  (int)_boxEntry2[iPos].UsagePeriodStartTime.Seconds
                                                                  );
                                ProdIt.UsagePeriodStartTime = startTime;
                                ProdIt.UsagePeriodEndTime = ProdIt.UsagePeriodStartTime.AddSeconds(ProdIt.UsagePeriodLifeTime);
                            }
                            else // not yet started
                            {
                                // MinValue marks that no end is known, and the earliest-expiration
                                // test below then ignores the usage period.
                                ProdIt.UsagePeriodEndTime = DateTime.MinValue;
                            }
                        }

                        if ((_boxEntry2[iPos].SetPios & (uint)CodeMeter.CmEntryDataPio.SetPio_ExpirationTime) != 0)
                        {
                            DateTime expTime = new DateTime((int)_boxEntry2[iPos].ExpirationTime.Year,
                                                             (int)_boxEntry2[iPos].ExpirationTime.Month,
                                                             (int)_boxEntry2[iPos].ExpirationTime.Day,
                                                             (int)_boxEntry2[iPos].ExpirationTime.Hours,
                                                             (int)_boxEntry2[iPos].ExpirationTime.Minutes,
                                                             (int)_boxEntry2[iPos].ExpirationTime.Seconds
                                                             );
                            ProdIt.ExpirationTime = expTime;
                        }
                        //Earliest Expiration Time has to initialized
                        ProdIt.EarliestExpirationTime = ProdIt.ExpirationTime;
                        // The usage end wins when no expiration was set or when it comes first.
                        // Example: expiration 30 days away and usage end 10 days away gives the
                        // usage end. If the usage period was not started, EarliestExpirationTime
                        // stays equal to ExpirationTime.
                        if (ProdIt.UsagePeriodEndTime > DateTime.MinValue)
                        {
                            if ((ProdIt.ExpirationTime == DateTime.MinValue) ||
                                (ProdIt.UsagePeriodEndTime < ProdIt.ExpirationTime))
                            {
                                ProdIt.EarliestExpirationTime = ProdIt.UsagePeriodEndTime;
                            }
                        }

                        if ((_boxEntry2[iPos].SetPios & (uint)CodeMeter.CmEntryDataPio.SetPio_ActivationTime) != 0)
                        {
                            DateTime actTime = new DateTime((int)_boxEntry2[iPos].ActivationTime.Year,
                                                             (int)_boxEntry2[iPos].ActivationTime.Month,
                                                             (int)_boxEntry2[iPos].ActivationTime.Day,
                                                             (int)_boxEntry2[iPos].ActivationTime.Hours,
                                                             (int)_boxEntry2[iPos].ActivationTime.Minutes,
                                                             (int)_boxEntry2[iPos].ActivationTime.Seconds
                                                             );
                            ProdIt.ActivationTime = actTime;
                        }

                        if (_entryData != null)
                        {
                            // Tests SetPios for any bit from 0x8000 upward before scanning the
                            // entry data for the text below.
                            if ((_boxEntry2[iPos].SetPios & 0xFFFFFFFFFFFF8000UL) != 0)
                            {
                                ProdIt.TextColi = "";
                                ProdIt.bColiExist = true;
                                ProdIt.bIsColiComponent = false;
                                for (int i = 0; (i <= _entryData.Length - 1); i++)
                                {
                                    // Matching entries are decoded as ASCII and cut to DataLen.
                                    // The scan stops at the first text equal to "Component" under
                                    // a case-sensitive comparison; otherwise TextColi keeps the
                                    // last match.
                                    if ((_entryData[i].Ctrl) >> 16 == 0xFA)
                                    {
                                        uint iDataLen = _entryData[i].DataLen;
                                        ProdIt.TextColi = System.Text.Encoding.ASCII.GetString(_entryData[i].Data).Substring(0, (int)iDataLen);
                                        if (String.Compare(ProdIt.TextColi, "Component", false) == 0)
                                        {
                                            ProdIt.bIsColiComponent = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            for (int i = 0; (i <= _entryData.Length - 1); i++)
                            {
                                // The switch uses only the low 32 bits of Ctrl. Entries of any
                                // other kind are ignored.
                                switch (_entryData[i].Ctrl & 0xFFFFFFFF)
                                {
                                    case 0x40:
                                        {
                                            // Besides the 0x40 kind, the upper part of Ctrl must
                                            // equal 0x80 and the data must start with a fixed
                                            // four-byte prefix before a quantity is read.
                                            if (((_entryData[i].Ctrl) >> 16 == 0x80) &&
                                                (_entryData[i].Data[0] == 0x63) &&
                                                (_entryData[i].Data[1] == 0x6D) &&
                                                (_entryData[i].Data[2] == 0x6E) &&
                                                (_entryData[i].Data[3] == 0x77)
                                               )
                                            {
                                                // Six bytes hold a 16-bit little-endian quantity in
                                                // bytes 4 and 5. Example: 0x10 and 0x01 give 16 +
                                                // 256 = 272.
                                                if (((_entryData[i].DataLen == 6)))
                                                {
                                                    int Run = (_entryData[i].Data[4] +
                                                               ((_entryData[i].Data[5]) * 256));
                                                    ProdIt.LicenseQuantity = Run;
                                                }

                                                // Sixteen bytes hold a 32-bit little-endian quantity
                                                // in bytes 4 to 7. Example: 0x01, 0, 0, 0 gives 1.
                                                // In the default unchecked context, byte 7 at 0x80
                                                // or above wraps the int to a negative value.
                                                if (((_entryData[i].DataLen == 16)))
                                                {
                                                    int Run = (_entryData[i].Data[4] +
                                                              ((_entryData[i].Data[5]) * 256));
                                                    Run =
                                                        (Run +
                                                         ((_entryData[i].Data[6]) * 65536));
                                                    Run =
                                                        (Run +
                                                            ((_entryData[i].Data[7]) * 16777216));
                                                    ProdIt.LicenseQuantity = Run;
                                                }
                                            }
                                            break;
                                        }
                                    case 0x400:
                                        {
                                            UInt32 iDataLen = _entryData[i].DataLen;
                                            // Decoded as UTF-16 little-endian and cut by DataLen.
                                            // A later entry of this kind overwrites an earlier
                                            // one.
                                            ProdIt.Text = System.Text.Encoding.Unicode.GetString(_entryData[i].Data).Substring(0, (int)iDataLen);
                                            break;
                                        }
                                }
                            }

                            // Products without their own text take the firm text read from the
                            // first entry.
                            if (string.IsNullOrEmpty(ProdIt.Text))
                            {
                                ProdIt.Text = FirmCodeIt.Text;
                            }

                            // Products marked as components are read but not listed.
                            if (!ProdIt.bIsColiComponent)
                            {
                                FirmCodeIt.Products.Add(ProdIt);
                            }
                        }
                        else
                        {
                            // Text is always null here, because ProdIt is new for each entry. It
                            // becomes, for example, "ProductCode 1001", and the quantity is then
                            // taken from the box entry instead of entry data.
                            if (ProdIt.Text == null)
                            {
                                ProdIt.Text = new StringBuilder("ProductCode").Append(" ").Append(ProdIt.ProductCode.ToString()).ToString();
                                ProdIt.LicenseQuantity = (int)_boxEntry2[iPos].LicenseQuantity;
                            }

                            if (!ProdIt.bIsColiComponent)
                            {
                                FirmCodeIt.Products.Add(ProdIt);
                            }
                        }
                    }
                }
            }
            // The working item is copied into the public property even when nothing was read.
            FirmCodeItems = FirmCodeIt;
        }
        #endregion

        #region ACTIVATE_KEY
        /// <summary>
        /// Opens its own handle with AllowNew, independent of this instance's box selection, and
        /// returns false when that fails. SDK 4.40 or later applies the buffer with
        /// CmExecuteRemoteUpdate, trying up to three times until one call succeeds; older SDKs use
        /// CmSetRemoteUpdateBuffer.
        /// </summary>
        public bool doActivateKey(string RemoteUpdateFileBuffer)
        {
            CodeMeter.HCMSysEntry hCmSysEntry;
            CodeMeter.CmAccess2 _cmAccess2 = new CodeMeter.CmAccess2();
            bool bRet = false;

            _cmAccess2.Ctrl = CodeMeter.CmAccess.Option.AllowNew;
            hCmSysEntry = CodeMeterApi.CmAccess2(CodeMeter.CmAccessOption.Default, _cmAccess2);

            if (hCmSysEntry != null)
            {
                CodeMeter.CmVersion cMSDKVer = (CodeMeter.CmVersion)CodeMeterApi.CmGetInfo(hCmSysEntry, CodeMeter.CmGetInfoOption.CodeMeterSdkVersion);

                // Example: version 4.40 or 5.0 takes this path, while 4.30 takes the older path
                // because SubVersion 30 is below 40.
                if ((cMSDKVer.Version > 4) || ((cMSDKVer.Version == 4) && (cMSDKVer.SubVersion >= 40)))
                {
                    CodeMeter.CmFas[] fas;
                    CodeMeter.CmExecuteRemoteUpdateOption updateOption = (CodeMeter.CmExecuteRemoteUpdateOption)0;
                    bRet = CodeMeterApi.CmExecuteRemoteUpdate(hCmSysEntry, updateOption, RemoteUpdateFileBuffer, null, out fas);
                    if (!bRet)
                    {
                        // The error code is fetched but not used before the next attempt.
                        CodeMeterApi.CmGetLastErrorCode();
                        bRet = CodeMeterApi.CmExecuteRemoteUpdate(hCmSysEntry, updateOption, RemoteUpdateFileBuffer, null, out fas);
                        if (!bRet)
                        {
                            CodeMeterApi.CmGetLastErrorCode();
                            bRet = CodeMeterApi.CmExecuteRemoteUpdate(hCmSysEntry, updateOption, RemoteUpdateFileBuffer, null, out fas);
                        }
                    }
                }
                else
                {
                    // A second handle is opened with the same access data, and the buffer is set
                    // on it.
                    hCmSysEntry = CodeMeterApi.CmAccess2(CodeMeter.CmAccessOption.Default, _cmAccess2);
                    bRet = CodeMeterApi.CmSetRemoteUpdateBuffer(hCmSysEntry, RemoteUpdateFileBuffer);
                }
            }

            return bRet;
        }
        #endregion

        #region GET_FILEBUFFER

        /// <summary>
        /// Reopens a handle with the current CodeMeterAccess box selection and stores it in place
        /// of the previous one, so later calls on this instance use it. It then returns the remote
        /// context text that CmGetRemoteContextBuffer writes for the given firm codes.
        /// </summary>
        public string getFileBuffer(uint[] FirmCodes)
        {
            string FileBuffer = string.Empty;
            CodeMeterHCMSysEntry = CodeMeterApi.CmAccess(CodeMeter.CmAccessOption.Default, CodeMeterAccess);
            CodeMeterApi.CmGetRemoteContextBuffer(CodeMeterHCMSysEntry, CodeMeter.CmGetContextFileOption.ContextFileBuffer, FirmCodes, out FileBuffer);

            return FileBuffer;
        }
        #endregion

    }
}
