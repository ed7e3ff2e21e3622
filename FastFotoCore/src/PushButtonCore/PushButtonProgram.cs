namespace FastFotoCore.PushButtonCore {
    /// <summary>
    /// Members are numbered 0 to 5 in declaration order, so reordering changes their numeric
    /// values.
    /// </summary>
    public enum PushButtonProgram {
        MivolixFastFoto,
        MivolixScan,
        MivolixDocumentCapturePro,
        MivolixScanSmart,
        MivolixAbbyy,
        none
    }
}
