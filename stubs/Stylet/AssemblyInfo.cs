// Stand-in for Stylet's XAML namespace: maps https://github.com/canton7/Stylet to the Stylet namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet")]
[assembly: XmlnsPrefix("https://github.com/canton7/Stylet", "s")]
