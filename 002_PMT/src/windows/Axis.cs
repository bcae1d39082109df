namespace RALVEVIK
{
    /// <summary>
    /// Axes of a trajectory, in the order of its active-axis selection; AXIS_SIZE is their count.
    /// </summary>
    enum Axis
    {
        X,
        Y,
        Z,
        RX,
        RY,
        RZ,
        ADDITIONAL_AXIS,
        AXIS_SIZE
    }
}
