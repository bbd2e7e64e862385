namespace RENVINIX.Atlas.Platform.Workbooks.Import
{ 
    using System;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class Atlas10Workbook
    {
        private bool applyOnDemandField;
        private string guidField;
        private string identityField;
        private bool isRootField;
        private object parentIdentityField;
        private object propertiesField;
        private string serializedLayoutField;
        private string titleField;
        private WorkbookParameters parametersField;
        private object displaysField;
        private bool isActiveField;
        private WorkbookCompositeSessionContainers compositeSessionContainersField;
        private string fileTypeField;
        private string filenameField;
        private bool isCompatibleField;
        private System.DateTime lastAccessTimeField;
        private System.DateTime lastWriteTimeField;
        private WorkbookPage[] pagesField;

        public bool ApplyOnDemand
        {
            get
            {
                return this.applyOnDemandField;
            }
            set
            {
                this.applyOnDemandField = value;
            }
        }

        public string Guid
        {
            get
            {
                return this.guidField;
            }
            set
            {
                this.guidField = value;
            }
        }

        public string Identity
        {
            get
            {
                return this.identityField;
            }
            set
            {
                this.identityField = value;
            }
        }

        public bool IsRoot
        {
            get
            {
                return this.isRootField;
            }
            set
            {
                this.isRootField = value;
            }
        }

        public object ParentIdentity
        {
            get
            {
                return this.parentIdentityField;
            }
            set
            {
                this.parentIdentityField = value;
            }
        }

        public object Properties
        {
            get
            {
                return this.propertiesField;
            }
            set
            {
                this.propertiesField = value;
            }
        }

        public string SerializedLayout
        {
            get
            {
                return this.serializedLayoutField;
            }
            set
            {
                this.serializedLayoutField = value;
            }
        }

        public string Title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }

        public WorkbookParameters Parameters
        {
            get
            {
                return this.parametersField;
            }
            set
            {
                this.parametersField = value;
            }
        }

        public object Displays
        {
            get
            {
                return this.displaysField;
            }
            set
            {
                this.displaysField = value;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActiveField;
            }
            set
            {
                this.isActiveField = value;
            }
        }

        public WorkbookCompositeSessionContainers CompositeSessionContainers
        {
            get
            {
                return this.compositeSessionContainersField;
            }
            set
            {
                this.compositeSessionContainersField = value;
            }
        }

        public string FileType
        {
            get
            {
                return this.fileTypeField;
            }
            set
            {
                this.fileTypeField = value;
            }
        }

        public string Filename
        {
            get
            {
                return this.filenameField;
            }
            set
            {
                this.filenameField = value;
            }
        }

        public bool IsCompatible
        {
            get
            {
                return this.isCompatibleField;
            }
            set
            {
                this.isCompatibleField = value;
            }
        }

        public System.DateTime LastAccessTime
        {
            get
            {
                return this.lastAccessTimeField;
            }
            set
            {
                this.lastAccessTimeField = value;
            }
        }

        public System.DateTime LastWriteTime
        {
            get
            {
                return this.lastWriteTimeField;
            }
            set
            {
                this.lastWriteTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Page", IsNullable=false)]
        public WorkbookPage[] Pages
        {
            get
            {
                return this.pagesField;
            }
            set
            {
                this.pagesField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookParameters
    {
        
        private WorkbookParametersParameterModel parameterModelField;
        
        public WorkbookParametersParameterModel ParameterModel {
            get {
                return this.parameterModelField;
            }
            set {
                this.parameterModelField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookParametersParameterModel
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private bool isRootField;
        
        private WorkbookParametersParameterModelProperties propertiesField;
        
        private string identifierField;
        
        private byte indexField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }

        public WorkbookParametersParameterModelProperties Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public string Identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        public byte Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookParametersParameterModelProperties
    {
        
        private WorkbookParametersParameterModelPropertiesModelProperty modelPropertyField;
        
        public WorkbookParametersParameterModelPropertiesModelProperty ModelProperty {
            get {
                return this.modelPropertyField;
            }
            set {
                this.modelPropertyField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookParametersParameterModelPropertiesModelProperty
    {
        
        private string currentValueField;
        
        private object currentValueByTypeField;
        
        private bool isAppliedField;
        
        private bool isEditedField;
        
        private object originalValueByTypeField;
        
        private string propertyNameField;
        
        public string CurrentValue {
            get {
                return this.currentValueField;
            }
            set {
                this.currentValueField = value;
            }
        }
        
        public object CurrentValueByType {
            get {
                return this.currentValueByTypeField;
            }
            set {
                this.currentValueByTypeField = value;
            }
        }
        
        public bool IsApplied {
            get {
                return this.isAppliedField;
            }
            set {
                this.isAppliedField = value;
            }
        }
        
        public bool IsEdited {
            get {
                return this.isEditedField;
            }
            set {
                this.isEditedField = value;
            }
        }
        
        public object OriginalValueByType {
            get {
                return this.originalValueByTypeField;
            }
            set {
                this.originalValueByTypeField = value;
            }
        }
        
        public string PropertyName {
            get {
                return this.propertyNameField;
            }
            set {
                this.propertyNameField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookCompositeSessionContainers
    {
        private WorkbookCompositeSessionContainersCompositeSessionContainerModel compositeSessionContainerModelField;
        
        public WorkbookCompositeSessionContainersCompositeSessionContainerModel CompositeSessionContainerModel {
            get {
                return this.compositeSessionContainerModelField;
            }
            set {
                this.compositeSessionContainerModelField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookCompositeSessionContainersCompositeSessionContainerModel
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private bool isRootField;
        
        private object propertiesField;
        
        private bool isOnTimelineField;
        
        private byte setNumberField;
        
        private WorkbookCompositeSessionContainersCompositeSessionContainerModelCompositeSessionModel[] compositeSessionsField;
        
        private byte indexField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }
        
        public object Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public bool IsOnTimeline {
            get {
                return this.isOnTimelineField;
            }
            set {
                this.isOnTimelineField = value;
            }
        }
        
        public byte SetNumber {
            get {
                return this.setNumberField;
            }
            set {
                this.setNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("CompositeSessionModel", IsNullable=false)]
        public WorkbookCompositeSessionContainersCompositeSessionContainerModelCompositeSessionModel[] CompositeSessions {
            get {
                return this.compositeSessionsField;
            }
            set {
                this.compositeSessionsField = value;
            }
        }

        public byte Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookCompositeSessionContainersCompositeSessionContainerModelCompositeSessionModel
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private bool isRootField;
        
        private object propertiesField;
        
        private byte indexField;
        
        private WorkbookCompositeSessionContainersCompositeSessionContainerModelCompositeSessionModelSessionModel[] sessionsField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }
        
        public object Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public byte Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("SessionModel", IsNullable=false)]
        public WorkbookCompositeSessionContainersCompositeSessionContainerModelCompositeSessionModelSessionModel[] Sessions {
            get {
                return this.sessionsField;
            }
            set {
                this.sessionsField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookCompositeSessionContainersCompositeSessionContainerModelCompositeSessionModelSessionModel
    {
        
        private byte indexField;
        
        private string keyField;
        
        private string connectionStringField;
        
        public byte Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        public string Key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        public string ConnectionString {
            get {
                return this.connectionStringField;
            }
            set {
                this.connectionStringField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookPage
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private string identityField;
        
        private bool isRootField;
        
        private string parentIdentityField;
        
        private object propertiesField;
        
        private string serializedLayoutField;
        
        private string titleField;
        
        private object parametersField;
        
        private WorkbookPageDisplay[] displaysField;
        
        private bool isActiveField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public string Identity {
            get {
                return this.identityField;
            }
            set {
                this.identityField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }
        
        public string ParentIdentity {
            get {
                return this.parentIdentityField;
            }
            set {
                this.parentIdentityField = value;
            }
        }
        
        public object Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public string SerializedLayout {
            get {
                return this.serializedLayoutField;
            }
            set {
                this.serializedLayoutField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public object Parameters {
            get {
                return this.parametersField;
            }
            set {
                this.parametersField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Display", IsNullable=false)]
        public WorkbookPageDisplay[] Displays {
            get {
                return this.displaysField;
            }
            set {
                this.displaysField = value;
            }
        }

        public bool IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookPageDisplay
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private string identityField;
        
        private bool isRootField;
        
        private string parentIdentityField;
        
        private WorkbookPageDisplayModelProperty[] propertiesField;
        
        private string titleField;
        
        private bool isActiveField;
        
        private string displayTypeField;
        
        private WorkbookPageDisplayParameterSetModel[] parameterSetsField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public string Identity {
            get {
                return this.identityField;
            }
            set {
                this.identityField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }
        
        public string ParentIdentity {
            get {
                return this.parentIdentityField;
            }
            set {
                this.parentIdentityField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("ModelProperty", IsNullable=false)]
        public WorkbookPageDisplayModelProperty[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public bool IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
        
        public string DisplayType {
            get {
                return this.displayTypeField;
            }
            set {
                this.displayTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("ParameterSetModel", IsNullable=false)]
        public WorkbookPageDisplayParameterSetModel[] ParameterSets {
            get {
                return this.parameterSetsField;
            }
            set {
                this.parameterSetsField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookPageDisplayModelProperty
    {
        
        private string currentValueField;
        
        private object currentValueByTypeField;
        
        private bool isAppliedField;
        
        private bool isEditedField;
        
        private object originalValueByTypeField;
        
        private string propertyNameField;
        
        public string CurrentValue {
            get {
                return this.currentValueField;
            }
            set {
                this.currentValueField = value;
            }
        }
        
        public object CurrentValueByType {
            get {
                return this.currentValueByTypeField;
            }
            set {
                this.currentValueByTypeField = value;
            }
        }
        
        public bool IsApplied {
            get {
                return this.isAppliedField;
            }
            set {
                this.isAppliedField = value;
            }
        }
        
        public bool IsEdited {
            get {
                return this.isEditedField;
            }
            set {
                this.isEditedField = value;
            }
        }
        
        public object OriginalValueByType {
            get {
                return this.originalValueByTypeField;
            }
            set {
                this.originalValueByTypeField = value;
            }
        }
        
        public string PropertyName {
            get {
                return this.propertyNameField;
            }
            set {
                this.propertyNameField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookPageDisplayParameterSetModel
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private bool isRootField;
        
        private string parentIdentityField;
        
        private object propertiesField;

        private WorkbookPageDisplayParameterSetModelParameterModel[] parametersField;
        
        private int displayIndexField;
        
        private string identifierField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }
        
        public string ParentIdentity {
            get {
                return this.parentIdentityField;
            }
            set {
                this.parentIdentityField = value;
            }
        }
        
        public object Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("ParameterModel", IsNullable=false)]
        public WorkbookPageDisplayParameterSetModelParameterModel[] Parameters {
            get {
                return this.parametersField;
            }
            set {
                this.parametersField = value;
            }
        }
        
        public int DisplayIndex {
            get {
                return this.displayIndexField;
            }
            set {
                this.displayIndexField = value;
            }
        }
        
        public string Identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookPageDisplayParameterSetModelParameterModel
    {
        
        private bool applyOnDemandField;
        
        private string guidField;
        
        private bool isRootField;
        
        private string parentIdentityField;
        
        private WorkbookPageDisplayParameterSetModelParameterModelModelProperty[] propertiesField;
        
        private string titleField;
        
        private string identifierField;
        
        private byte indexField;
        
        public bool ApplyOnDemand {
            get {
                return this.applyOnDemandField;
            }
            set {
                this.applyOnDemandField = value;
            }
        }
        
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        public bool IsRoot {
            get {
                return this.isRootField;
            }
            set {
                this.isRootField = value;
            }
        }
        
        public string ParentIdentity {
            get {
                return this.parentIdentityField;
            }
            set {
                this.parentIdentityField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("ModelProperty", IsNullable=false)]
        public WorkbookPageDisplayParameterSetModelParameterModelModelProperty[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        public string Identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        public byte Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class WorkbookPageDisplayParameterSetModelParameterModelModelProperty
    {
        
        private string currentValueField;
        
        private object currentValueByTypeField;
        
        private bool isAppliedField;
        
        private bool isEditedField;
        
        private object originalValueByTypeField;
        
        private string propertyNameField;
        
        public string CurrentValue {
            get {
                return this.currentValueField;
            }
            set {
                this.currentValueField = value;
            }
        }
        
        public object CurrentValueByType {
            get {
                return this.currentValueByTypeField;
            }
            set {
                this.currentValueByTypeField = value;
            }
        }
        
        public bool IsApplied {
            get {
                return this.isAppliedField;
            }
            set {
                this.isAppliedField = value;
            }
        }
        
        public bool IsEdited {
            get {
                return this.isEditedField;
            }
            set {
                this.isEditedField = value;
            }
        }
        
        public object OriginalValueByType {
            get {
                return this.originalValueByTypeField;
            }
            set {
                this.originalValueByTypeField = value;
            }
        }
        
        public string PropertyName {
            get {
                return this.propertyNameField;
            }
            set {
                this.propertyNameField = value;
            }
        }
    }
}
