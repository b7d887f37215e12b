/*
 * Marker element that the renderer removes from the page section.
 */
using System.Windows;

namespace GarlaLin.Blocks
{
    public class QuasaliaPlaceholder : System.Windows.Documents.Block
    {
    }
}
