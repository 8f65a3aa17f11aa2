/*
 * Input control kinds for form fields, each mapped to display text through its Description
 * attribute. The numbers are implicit and follow declared order, from InputText as 0 to
 * RecordRanking as 41, as the trailing comments show. Adding a member anywhere except the end
 * shifts every later number.
 */
using System.ComponentModel;

namespace Fendarel.App.Pwa.v2.Shared.Collections
{
    public enum FieldDataType
    {
        [Description("Text Box")] InputText, //0
        [Description("Decimal Box")] InputDecimal, //1
        [Description("Number Box")] Number, //2
        [Description("Currency Box")] Currency, //3
        [Description("Switch Box")] InputBoolean, //4 //use for false / true
        [Description("Integer Box")] InputInteger, //5
        /// <summary>
        /// The Descriptions split dropdown and multi-select controls by key type: Guid (6, 24),
        /// string (19, 25) and integer (20, 26).
        /// </summary>
        [Description("Drop Down List using Guid")] DropdownGuidControl, //6
        [Description("Masked Text Box")] MaskedTextControl, //7
        [Description("Lookup Box using Guid")] LookupGuidControl, //8
        /// <summary>
        /// Image has no Description, so a DescriptionAttribute lookup for it finds none and display
        /// code has to fall back on the member name.
        /// </summary>
        Image, //9
        [Description("Date Box")] DateLookup, //10
        [Description("Tag Box")] TagBox, //11
        [Description("Address Search")] AddressLookup, //12
        [Description("Text Area Box")] InputTextArea, //13
        [Description("Blank Space")] BlankColumn, //14
        [Description("Fendarel Data Grid")] SkyDataGrid, //15
        [Description("Auto Complete")] AutoComplete, //16
        [Description("Color Picker")] ColorPicker, //17
        [Description("Date Time Box")] DateTimeLookup, //18
        [Description("Drop Down List using String")] DropdownStringControl, //19
        [Description("Drop Down List using Integer")] DropdownIntControl, //20
        [Description("Rich Text Editor")] RichTextEditor, //21
        [Description("Fendarel Document Manager")] SkyDocumentManager, //22
        [Description("Radio Box")] RadioGroup, //23
        [Description("Multi Select Tag Box using Guid")] MultiSelectGuidControl, //24
        [Description("Multi Select Tag Box using String")] MultiSelectStringControl, //25
        [Description("Multi Select Tag Box using Integer")] MultiSelectIntControl, //26
        [Description("Clipboard Link")] ClipboardLink, //27
        [Description("External Link")] ExternalLink, //28
        [Description("Html Text Display Box")] RenderHtml, //29
        /// <summary>
        /// Policy, like Image, has no Description attribute.
        /// </summary>
        Policy, //30
        [Description("Embed Skills Matrix")] SkillsMatrix, //31
        [Description("Fendarel Course Material")] SkyCourse, //32
        [Description("Upload Documents")] UploadDocuments, //33
        [Description("Time Box")] TimeLookup, //34
        [Description("Email Template Editor")] EmailTemplateEditor, //35
        /// <summary>
        /// AddressLookup (12), AddressLookupMap (36) and AzureAddress (38) are three separate
        /// address kinds; only their Descriptions tell them apart.
        /// </summary>
        [Description("Azure Address Map")] AddressLookupMap, //36
        [Description("Upload Videos" )] UploadVideos, //37
        [Description("Azure Address")] AzureAddress, //38
        [Description("Icon Select String Control")] IconSelectStringControl, //39
        [Description("Percentage Box")] InputPercentage, //40
        [Description("Record Ranking")] RecordRanking, //41
    }
}
