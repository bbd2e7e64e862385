// Stands in for the ActiproSoftware.Windows.Controls.DataGrid namespace (WPF control suite, data grid part): plain stand-in.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/datagrid", "ActiproSoftware.Windows.Controls.DataGrid")]
[assembly: XmlnsPrefix("http://schemas.actiprosoftware.com/winfx/xaml/datagrid", "datagrid")]
