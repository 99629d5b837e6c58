using System;
using System.Collections.Generic;

namespace VelleVan.Consts
{
    /// <summary>
    /// Konfigurationsparameter für die Kamera Konfiguration, beim ELC verwendet
    /// </summary>
    [Serializable]
    [SiCGenerateViewModel]
    public class SiSConfigELCCamInfo : SiSListItemInfoBase
    {
        /// <summary>
        /// Beschreibung
        /// </summary>
        public string m_sDescription;

        /// <summary>
        /// Flag ob Sound bei der Akquisition abgespielt werden soll;
        /// </summary>
        public bool m_bPlaySound;

        /// <summary>
        /// Lautstärkelevel des Weckton
        /// </summary>
        public SiSRangeInfo m_VolumeLevel;

        /// <summary>
        /// Flag ob der Akquisitionhinweis(b 3rd eye:Gesicht-Hinweis halten) berücksichtigt werden soll
        /// </summary>
        public bool m_bEnableAcquisitionHints;

        /// <summary>
        /// Kann nun diesen Akquisitionhinweis überschreiben: ohne Wert wird der obrige Wert verwendet, sonst der true/false
        /// Wert der hier rein kommt
        /// </summary>
        public bool? m_tsAcquisitionHints;

        /// <summary>
        /// ID des Sounds der abgespielt werden sollte
        /// </summary>
        public int m_iPlaySoundId;

        /// <summary>
        /// ID de Sounds der ausgewählt ist
        /// </summary>
        public int m_iSelectedSoundId;

        /// <summary>
        /// Liste der verfügbaren SoundID's
        /// </summary>
        public List<SiSKeyValuePair> m_SoundList;

        /// <summary>
        /// Zeitstempel der letzten Kalibrierung
        /// </summary>
        public string m_sLastCalibration;

        /// <summary>
        /// Auto start settings for Device
        /// </summary>
        public bool? m_tsIsAutoStartActive;
    }
}
