// Stand-in for AdonisUI.Controls.AdonisWindow: the themed window that the program's windows derive from.
using System.Windows;

namespace AdonisUI.Controls;

public class AdonisWindow : Window
{
}
