/*
 * The base class and XAML root of every window of FennoTo.
 */
using System.Windows;

namespace FennoTo
{
    public class BaseWindow : Window
    {
    }
}
