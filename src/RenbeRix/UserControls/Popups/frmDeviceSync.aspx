<%@ Page Language="C#" Inherits="RenbeRix.UserControls.Popups.frmDeviceSync" MasterPageFile="~/MasterPages/Default/InnerPopup.master" %>
<asp:Content ContentPlaceHolderID="MPH" runat="server">
  <hc:HyperTabStrip ID="tabStrip" runat="server" MultiPageID="MP1">
    <hc:HyperTabItem ID="tabMobile" runat="server" ResourceID="Mobile" />
    <hc:HyperTabItem ID="tabDesktop" runat="server" ResourceID="Desktop" />
    <hc:HyperTabItem ID="tabActive" runat="server" ResourceID="ActiveDevices" />
  </hc:HyperTabStrip>
  <hc:HyperMultiPage ID="MP1" runat="server">
    <hc:HyperPageView ID="pvMobile" runat="server">
      <hc:HyperSplitter ID="splitter1" runat="server">
        <hc:HyperPane ID="paneMobileDevices" runat="server">
          <div id="divMobileDevices" runat="server"></div>
          <asp:HiddenField ID="hfMobileDeviceID" runat="server" />
        </hc:HyperPane>
        <hc:HyperPane ID="paneMobileDescription" runat="server">
          <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <asp:Literal ID="litMobileDeviceInfo" runat="server" />
            <asp:LinkButton ID="lnkRefresh" runat="server" />
          </ContentTemplate></asp:UpdatePanel>
        </hc:HyperPane>
      </hc:HyperSplitter>
    </hc:HyperPageView>
    <hc:HyperPageView ID="pvDesktop" runat="server">
      <hc:HyperSplitter ID="splitter2" runat="server">
        <hc:HyperPane ID="paneDesktopDevices" runat="server">
          <div id="divDesktopDevices" runat="server"></div>
          <asp:HiddenField ID="hfDesktopDeviceID" runat="server" />
        </hc:HyperPane>
        <hc:HyperPane ID="paneDesktopDescription" runat="server">
          <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
            <asp:Literal ID="litDesktopDeviceInfo" runat="server" />
          </ContentTemplate></asp:UpdatePanel>
        </hc:HyperPane>
      </hc:HyperSplitter>
    </hc:HyperPageView>
    <hc:HyperPageView ID="pvActive" runat="server">
      <asp:UpdatePanel ID="divPanel" runat="server"><ContentTemplate>
        <hc:HyperGrid ID="grdActiveDevices" runat="server" />
        <div id="NoDevicesDiv" runat="server"></div>
      </ContentTemplate></asp:UpdatePanel>
      <ev:HyperContextMenu ID="HyperContextMenu1" runat="server" />
    </hc:HyperPageView>
  </hc:HyperMultiPage>
</asp:Content>
<asp:Content ContentPlaceHolderID="BPH" runat="server">
  <ev:GlobalizedCheckbox ID="chkShowAtLogin" runat="server" AutoPostBack="true" />
  <ev:ButtonBarIcon ID="btnClose" runat="server" ResourceIDGlobal="Close" />
  <ev:ButtonBarDeleteIcon ID="btnDelete" runat="server" />
  <ev:ButtonBarEditIcon ID="btnEdit" runat="server" />
</asp:Content>
