using System.Collections.Generic;

namespace BelsaNor
{
    /// <summary>
    /// The licence state the tasks read. This build is the trial: m_bFreeVersion is true and
    /// nothing turns it off, so the trial's caps and refusals apply. A trial has no licence key,
    /// so m_AESKey and m_AESIV stay null; only licensed branches use them.
    /// </summary>
    public static class CForLaunchUp
    {
        public static readonly bool m_bFreeVersion = true;
        public static readonly bool m_bExpiredVersion = false;
        public static readonly int m_nTotalFile = 0;
        // Licensed size allowance in GB.
        public static readonly long m_nTotalSize = 0;
        // RootIDs of the file sources already counted against the licence.
        public static List<string> m_UsedFiles = new List<string>();
        // Bytes of EML/EMLX/MSG files already counted against the licence.
        public static long m_UsedSize = 0;
        public static readonly byte[] m_AESKey = null;
        public static readonly byte[] m_AESIV = null;
    }
}
