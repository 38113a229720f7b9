/*
 * Empty UserControl base from which views such as AboutView derive.
 */
using System.Windows.Controls;

namespace OptaneUI.BaseClasses
{
    public abstract class AbstractView : UserControl
    {
    }
}
