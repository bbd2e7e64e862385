// Stands in for the ActiproSoftware.Windows.Controls namespace (WPF control suite, shared part): plain stand-in.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/shared", "shared")]
