/*
 * Line-path display model that differs from its base only by reporting its command name as 6DOF
 * Motion.
 */
using PMCLIB;
using RALVEVIK;
using System.Windows;

namespace NORDATIX
{
    internal partial class SixDofPathViewModel : LinePathDispViewModel
    {
        public override string CommandName { get => "6DOF Motion"; }
    }
}
