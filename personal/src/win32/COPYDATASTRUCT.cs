namespace personal.win32 {
    /// <summary>
    /// Interprocess usage structure
    /// </summary>
    internal struct COPYDATASTRUCT {
        /// <summary>
        /// Additional data
        /// </summary>
        public int dwData;
        /// <summary>
        /// The size, in bytes, of the data pointed to by the lpData member.
        /// </summary>
        public int cbData;
        /// <summary>
        /// The data to be passed to the receiving application. This member can be NULL.
        /// </summary>
        public int lpData;
    }
}
