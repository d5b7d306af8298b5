<%@ Control Language="C#" Inherits="RenbeRix.UserControls.ContactInfo" %>
<hc:HyperMultiPage ID="MP1" runat="server">
  <hc:HyperPageView ID="PersonalTab" runat="server">
    <hc:SettingsContainer runat="server">
      <hc:TextSetting ID="txtDisplayAs" runat="server" LabelResourceID="@DisplayName" RequiresValue="true" />
      <hc:TextSetting ID="txtFirstName" runat="server" LabelResourceID="@FirstName" />
      <hc:TextSetting ID="txtMiddleName" runat="server" LabelResourceID="@MiddleName" />
      <hc:TextSetting ID="txtLastName" runat="server" LabelResourceID="@LastName" />
      <hc:TextSetting ID="txtEmail" runat="server" LabelResourceID="@EmailAddress" />
      <hc:TextSetting ID="txtEmail2" runat="server" LabelResourceID="@EmailAddress" />
      <hc:TextSetting ID="txtMobilePhone" runat="server" LabelResourceID="@MobilePhone" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="HomeTab" runat="server">
    <hc:SettingsContainer runat="server">
      <hc:TextSetting ID="txtHomePhone" runat="server" LabelResourceID="@HomePhone" />
      <hc:TextSetting ID="txtHomeStreet" runat="server" LabelResourceID="@Address" />
      <hc:TextSetting ID="txtHomeCity" runat="server" LabelResourceID="@City" />
      <hc:TextSetting ID="txtHomeState" runat="server" LabelResourceID="@State" />
      <hc:TextSetting ID="txtHomeZip" runat="server" LabelResourceID="@Zip" />
      <hc:TextSetting ID="txtHomeCountry" runat="server" LabelResourceID="@Country" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="WorkTab" runat="server">
    <hc:SettingsContainer runat="server">
      <hc:TextSetting ID="txtCompany" runat="server" LabelResourceID="@Company" />
      <hc:TextSetting ID="txtJobTitle" runat="server" LabelResourceID="@JobTitle" />
      <hc:TextSetting ID="txtBusPhone" runat="server" LabelResourceID="@WorkPhone" />
      <hc:TextSetting ID="txtBusStreet" runat="server" LabelResourceID="@Address" />
      <hc:TextSetting ID="txtBusCity" runat="server" LabelResourceID="@City" />
      <hc:TextSetting ID="txtBusState" runat="server" LabelResourceID="@State" />
      <hc:TextSetting ID="txtBusZip" runat="server" LabelResourceID="@Zip" />
      <hc:TextSetting ID="txtBusCountry" runat="server" LabelResourceID="@Country" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="OtherTab" runat="server">
    <hc:SettingsContainer runat="server">
      <hc:TextSetting ID="txtWebPage" runat="server" LabelResourceID="@WebPage" />
      <hc:TextSetting ID="txtBirthDate" runat="server" LabelResourceID="@Birthday" />
      <hc:TextSetting ID="txtAdditionalInfo" runat="server" LabelResourceID="@AdditionalInfo" />
    </hc:SettingsContainer>
  </hc:HyperPageView>
  <hc:HyperPageView ID="CategoriesTab" runat="server"><asp:CheckBoxList ID="chkCategories" runat="server" /></hc:HyperPageView>
</hc:HyperMultiPage>
