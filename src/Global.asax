<%@ Application Codebehind="Global.asax.cs" Inherits="IRASAPIAPP.MvcApplication" Language="C#" %>
