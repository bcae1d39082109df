namespace FenvaNo
{
    // Positions A..F in the 6-xbot array of the 2x3 demos
    internal enum XBOTG
    {
        A,
        B,
        C,
        D,
        E,
        F
    };
}
