<%@ Application Inherits="PrileTia.Web.PaymentsServer.MvcApplication" Language="C#" %>
