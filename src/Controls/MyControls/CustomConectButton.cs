/*
 * The button of one item slot of a screen's layout; its Tag holds that slot's DrawStackedItemInfo.
 */
using System.Windows.Controls;

namespace ValvoLio.Controls.MyControls
{
    public class CustomConectButton : Button
    {
    }
}
