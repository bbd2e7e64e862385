// Stands in for the ActiproSoftware.Windows.Controls.Grids namespaces (WPF control suite, tree list and property grid part): plain stand-in.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/grids", "ActiproSoftware.Windows.Controls.Grids")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/grids", "ActiproSoftware.Windows.Controls.Grids.PropertyData")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/grids", "ActiproSoftware.Windows.Controls.Grids.PropertyEditors")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/grids", "grids")]
