<%@ Page language="c#" Codebehind="Login.cs" AutoEventWireup="false" Inherits="MyTunesCS.Login" %>
<%@ Register TagPrefix="uc1" TagName="Menu" Src="Menu.ascx" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN" >
<HTML>
	<HEAD>
		<title>MyTunes - Login</title>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<uc1:Menu id="Menu1" runat="server"></uc1:Menu>
			<asp:ValidationSummary id="ValidationSummary1" runat="server"></asp:ValidationSummary>
			<asp:Label id="LblError" runat="server" ForeColor="Red" EnableViewState="False"></asp:Label>
			<asp:Panel id="PanelLogin" runat="server">
				<h2>Sign in</h2>
				<table>
					<tr>
						<td>E-mail:</td>
						<td><asp:TextBox id="TxtLoginEmail" runat="server"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldLoginEmail" runat="server" ControlToValidate="TxtLoginEmail" ErrorMessage="Please enter your e-mail address.">*</asp:RequiredFieldValidator>
							<asp:RegularExpressionValidator id="RegularExpressionLoginEmail" runat="server" ControlToValidate="TxtLoginEmail" ErrorMessage="Please enter a valid e-mail address." ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*">*</asp:RegularExpressionValidator></td>
					</tr>
					<tr>
						<td>Password:</td>
						<td><asp:TextBox id="TxtLoginPassword" runat="server" TextMode="Password"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldLoginPassword" runat="server" ControlToValidate="TxtLoginPassword" ErrorMessage="Please enter your password.">*</asp:RequiredFieldValidator></td>
					</tr>
					<tr>
						<td></td>
						<td><asp:CheckBox id="ChkRememberMe" runat="server" Text="Remember me"></asp:CheckBox></td>
					</tr>
				</table>
				<asp:Button id="BtnLogin" runat="server" Text="Sign in"></asp:Button>
				<p><asp:HyperLink id="LnkRegister" runat="server" NavigateUrl="Login.aspx?mode=signup">Sign up as a new member</asp:HyperLink><br>
					<asp:HyperLink id="LnkLostPassword" runat="server" NavigateUrl="Login.aspx?mode=lostpassword">Lost your password?</asp:HyperLink></p>
			</asp:Panel>
			<asp:Panel id="PanelRegister" runat="server">
				<h2>Sign up</h2>
				<table>
					<tr>
						<td>First name:</td>
						<td><asp:TextBox id="TxtRegisterFirstName" runat="server"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldRegisterFirstName" runat="server" ControlToValidate="TxtRegisterFirstName" ErrorMessage="Please enter your first name.">*</asp:RequiredFieldValidator></td>
					</tr>
					<tr>
						<td>Last name:</td>
						<td><asp:TextBox id="TxtRegisterLastName" runat="server"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldRegisterLastName" runat="server" ControlToValidate="TxtRegisterLastName" ErrorMessage="Please enter your last name.">*</asp:RequiredFieldValidator></td>
					</tr>
					<tr>
						<td>E-mail:</td>
						<td><asp:TextBox id="TxtRegisterEmail" runat="server"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldRegisterEmail" runat="server" ControlToValidate="TxtRegisterEmail" ErrorMessage="Please enter your e-mail address.">*</asp:RequiredFieldValidator>
							<asp:RegularExpressionValidator id="RegularExpressionRegisterEmail" runat="server" ControlToValidate="TxtRegisterEmail" ErrorMessage="Please enter a valid e-mail address." ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*">*</asp:RegularExpressionValidator></td>
					</tr>
					<tr>
						<td>Password:</td>
						<td><asp:TextBox id="TxtRegisterPassword" runat="server" TextMode="Password"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldRegisterPassword" runat="server" ControlToValidate="TxtRegisterPassword" ErrorMessage="Please enter a password.">*</asp:RequiredFieldValidator></td>
					</tr>
					<tr>
						<td>Confirm password:</td>
						<td><asp:TextBox id="TxtRegisterConfirmPassword" runat="server" TextMode="Password"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldRegisterConfirmPassword" runat="server" ControlToValidate="TxtRegisterConfirmPassword" ErrorMessage="Please confirm your password.">*</asp:RequiredFieldValidator>
							<asp:CompareValidator id="CompareValidatorRegisterPasswords" runat="server" ControlToValidate="TxtRegisterConfirmPassword" ControlToCompare="TxtRegisterPassword" ErrorMessage="The passwords do not match.">*</asp:CompareValidator></td>
					</tr>
				</table>
				<asp:Button id="BtnRegister" runat="server" Text="Sign up"></asp:Button>
			</asp:Panel>
			<asp:Panel id="PanelLostPassword" runat="server">
				<h2>Lost password</h2>
				<p>Enter your e-mail address and we will send you a link to set a new password.</p>
				E-mail:
				<asp:TextBox id="TxtLostPasswordEmail" runat="server"></asp:TextBox>
				<asp:RequiredFieldValidator id="RequiredFieldLostPasswordEmail" runat="server" ControlToValidate="TxtLostPasswordEmail" ErrorMessage="Please enter your e-mail address.">*</asp:RequiredFieldValidator>
				<asp:RegularExpressionValidator id="RegularExpressionLostPasswordEmail" runat="server" ControlToValidate="TxtLostPasswordEmail" ErrorMessage="Please enter a valid e-mail address." ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*">*</asp:RegularExpressionValidator>
				<asp:Button id="BtnSendInstructions" runat="server" Text="Send instructions"></asp:Button>
			</asp:Panel>
			<asp:Panel id="PanelResetPassword" runat="server">
				<h2>Reset password</h2>
				<table>
					<tr>
						<td>E-mail:</td>
						<td><asp:Label id="LblResetPasswordEmail" runat="server"></asp:Label></td>
					</tr>
					<tr>
						<td>New password:</td>
						<td><asp:TextBox id="TxtResetPassword" runat="server" TextMode="Password"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldResetPassword" runat="server" ControlToValidate="TxtResetPassword" ErrorMessage="Please enter a new password.">*</asp:RequiredFieldValidator></td>
					</tr>
					<tr>
						<td>Confirm password:</td>
						<td><asp:TextBox id="TxtResetConfirmPassword" runat="server" TextMode="Password"></asp:TextBox>
							<asp:RequiredFieldValidator id="RequiredFieldResetConfirmPassword" runat="server" ControlToValidate="TxtResetConfirmPassword" ErrorMessage="Please confirm your new password.">*</asp:RequiredFieldValidator>
							<asp:CompareValidator id="CompareValidatorResetConfirmPassword" runat="server" ControlToValidate="TxtResetConfirmPassword" ControlToCompare="TxtResetPassword" ErrorMessage="The passwords do not match.">*</asp:CompareValidator></td>
					</tr>
				</table>
				<asp:Button id="BtnResetPassword" runat="server" Text="Set password"></asp:Button>
			</asp:Panel>
			<asp:Panel id="PanelInstructions" runat="server">
				<h2>Check your e-mail</h2>
				<p><asp:Label id="LblInstructionDetails" runat="server"></asp:Label></p>
				<asp:HyperLink id="LnkReturnToLogin" runat="server" NavigateUrl="Login.aspx">Return to sign in</asp:HyperLink>
			</asp:Panel>
		</form>
	</body>
</HTML>
