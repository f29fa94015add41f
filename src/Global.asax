<%@ Application Codebehind="Global.asax.cs" Inherits="SelviLix.MvcApplication" Language="C#" %>
