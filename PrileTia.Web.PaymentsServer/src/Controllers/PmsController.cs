/*
 * Serves the payments API: it lists the payment methods the caller's roles allow, starts a payment
 * by returning an auto-submittable HTML form for the chosen gateway, returns gateway results or
 * confirmation data, and receives ACH and Kushki notifications. Gateway objects come from
 * Helper.CreateInstance, keyed either by payment type and method or by a single string, and each
 * one then does its own processing. The session-authorized actions answer with a JSON dictionary
 * whose "success" flag decides which other keys are present, while the notification actions answer
 * with a bare HTTP status. Each action catches its own exceptions and replaces them with a fixed
 * Spanish message, logging through LogProd in most of them.
 */
using PrileTia.DAO.ORM.NH.Infraestructura;
using PrileTia.Servicios.Web.Rest.Seguridad.Atributos.WebApi;
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Text;
using System.Web;
using System.Web.Http;
using SM.AdminPasarelas;
using SM.AdminPasarelas.Helpers;
using SM.AdminPasarelas.Model;
using SM.AdminPasarelas.Proveedores;
using PrileTia.Utilidades.AdminLog;
using PrileTia.Web.PaymentsServer.Helpers;

namespace PrileTia.Web.PaymentsServer.Controllers
{
	/// <summary>
	/// Every route below is appended to this prefix, so for example ProcessPayment is reached at
	/// api/pms/ProcessPayment.
	/// </summary>
	[RoutePrefix("api/pms")]
	public class PmsController : ApiController
	{
		/// <summary>
		/// Needs rol-recaudos. For example, a caller holding rol-recaudos-pse, rol-pse-kushki,
		/// rol-recaudos-tc and rol-tc-pago gets two entries: KUSHKI Electronico with id 1, then
		/// PAGO TarjetaCredito with id 2.
		/// </summary>
		[HttpPost]
		[Route("PaymentMethodsParams")]
		[SessionAuthorize(Roles = "rol-recaudos")]
		public System.Web.Http.Results.JsonResult<Dictionary<string, object>> PaymentMethodsParams()
		{
			var response = new Dictionary<string, object>();
			var success = false;
			var message = "";

            List<PaymentMethodAllowed> PMA = null;

            try
            {
                PMA = new List<PaymentMethodAllowed>();
                // A specific method role only counts inside its group role, so rol-pse-ach without
                // rol-recaudos-pse adds nothing.
                if (User.IsInRole("rol-recaudos-pse"))
                {
                    if (User.IsInRole("rol-pse-ach"))
                    {
                        // idPaymentMethod is Count + 1 at the time of insertion, so ids number the
                        // methods in the order they were added and depend on which roles the
                        // caller holds. The image comes from AppSettings and is null if the key is
                        // missing.
                        PMA.Add(new PaymentMethodAllowed {idPaymentMethod = PMA.Count + 1, typePaymentMethod = TypePaymentMethod.Electronico, paymentMethod = PaymentMethod.ACH, allow = true, requireUrlConfirmation = true, byteImage = ConfigurationManager.AppSettings["btnAchImg"]});
                    }
                    if (User.IsInRole("rol-pse-kushki"))
                    {
                        PMA.Add(new PaymentMethodAllowed { idPaymentMethod = PMA.Count + 1, typePaymentMethod = TypePaymentMethod.Electronico, paymentMethod = PaymentMethod.KUSHKI, allow = true, requireUrlConfirmation = true, byteImage = ConfigurationManager.AppSettings["btnPseKushkiImg"] });
                    }
                }
                if (User.IsInRole("rol-recaudos-tc"))
                {
                    if (User.IsInRole("rol-tc-pago"))
                    {
                        // PAGO is the only method added with requireUrlConfirmation set to false.
                        PMA.Add(new PaymentMethodAllowed { idPaymentMethod = PMA.Count + 1, typePaymentMethod = TypePaymentMethod.TarjetaCredito, paymentMethod = PaymentMethod.PAGO, allow = true, requireUrlConfirmation = false, byteImage = ConfigurationManager.AppSettings["btnPagoImg"] });
                    }
                    if (User.IsInRole("rol-tc-kushki"))
                    {
                        PMA.Add(new PaymentMethodAllowed { idPaymentMethod = PMA.Count + 1, typePaymentMethod = TypePaymentMethod.TarjetaCredito, paymentMethod = PaymentMethod.KUSHKI, allow = true, requireUrlConfirmation = true, byteImage = ConfigurationManager.AppSettings["btnTcKushkiImg"] });
                    }
                }

                // Success is reported even when no role matched and the list is empty.
                success = true;
            }
            catch (Exception exception)
            {
                success = false;
                message = "Ha ocurrido un error al intentar recuperar los medios pago, por favor intentelo nuevamente mas tarde";
                var objLog = new LogProd();
                objLog.AgregarMensajeLogBuilder("PaymentMethodsParams", typeof(Controllers.PmsController), exception, true);
            }

			response.Add("success", success);
			if (success)
			{
				response.Add("paymentMethodList", PMA);
			}
			else
			{
				response.Add("message", message);
			}

			return Json(response);
		}

		/// <summary>
		/// Needs rol-recaudos. The body must be a PaymentDataModel. The chosen gateway turns it
		/// into an endpoint plus optional data, which are wrapped in a hidden form that the client
		/// submits.
		/// </summary>
		[HttpPost]
		[Route("ProcessPayment")]
		[SessionAuthorize(Roles = "rol-recaudos")]
		public System.Web.Http.Results.JsonResult<Dictionary<string, object>> ProcessPayment()
		{
			var response = new Dictionary<string, object>();

			try
			{
				// Blocks on the asynchronous read by taking Result.
				var body = Request.Content.ReadAsStringAsync().Result;
				var pdModel = JsonConvert.DeserializeObject<PaymentDataModel>(body);
				// A null list is replaced so that the Add or Insert below cannot fail.
				if (pdModel.ReferenciasPago == null)
					pdModel.ReferenciasPago = new List<string>();

				// Either branch leaves PurchaseId at index 0: with PurchaseId "P", ["A","B"]
				// becomes ["P","A","B"]. GetDataConfirm relies on this order when it reads index
				// 1.
				if (pdModel.ReferenciasPago.Count == 0)
					pdModel.ReferenciasPago.Add(pdModel.PurchaseId);
				else
					pdModel.ReferenciasPago.Insert(0, pdModel.PurchaseId);

				pdModel.ipAddress = GetClientIp();
				// A description longer than 200 characters is cut to its first 199. A null
				// Description throws and ends in the generic error reply.
				if (pdModel.Description.Length > 200)
				{
					pdModel.Description = pdModel.Description.Substring(0, 199);
				}
				var requestOut = new StringBuilder("");
				var htmlForm = new StringBuilder("");
				var instancePaymentGateway = SM.AdminPasarelas.Helpers.Helper.CreateInstance(pdModel.TypePaymentMethod, pdModel.PaymentMethod);
				var paymentRequest = instancePaymentGateway.PaymentProcess(pdModel);
				// Only an EndPoint starting with "http" after trimming is treated as a URL. Any
				// other text is passed back as the error under the key "Message", with a capital
				// M, unlike the catch block below.
				if (paymentRequest.EndPoint.Trim().StartsWith("http"))
				{
					htmlForm.Append("<div><form method=\"POST\" action=\"");
					htmlForm.Append(paymentRequest.EndPoint).Append("\">");

					if (!string.IsNullOrEmpty(paymentRequest.XmlData))
					{
						// XmlData is written as-is into the value attribute of the hidden "data"
						// input.
						requestOut.Append("<input id=\"data\" name=\"data\" type=\"hidden\" value=\"").Append(paymentRequest.XmlData).Append("\"/>");

						htmlForm.Append(requestOut.ToString());
					}
					// Boton invisible para efecto de presionado al enviar parametros de envio
					htmlForm.Append("<input type=\"submit\" value=\"Enviar\" id=\"enviarPago\" style=\"display: none;\" />").Append("</form></div>");

					response.Add("success", true);
					response.Add("data", htmlForm.ToString());
					response.Add("url", paymentRequest.EndPoint);
					response.Add("dataSend", requestOut.ToString());
				}
				else
				{
					response.Add("success", false);
					response.Add("Message", paymentRequest.EndPoint);
				}
			}
			catch (Exception exception)
			{
				var objLog = new LogProd();
				objLog.AgregarMensajeLogBuilder("ProcessPayment", typeof(Controllers.PmsController), exception, true);
				response.Add("success", false);
				response.Add("message", "Ha Ocurrido un error, por favor intentelo mas tarde");
			}

			return Json(response);
		}

		/// <summary>
		/// Shares the route GetConfirmPayment with GetAchConfirmPayment. POST lands here and GET
		/// lands there.
		/// </summary>
		[HttpPost]
		[Route("GetConfirmPayment")]
		[SessionAuthorize(Roles = "rol-recaudos")]
		public System.Web.Http.Results.JsonResult<Dictionary<string, object>> GetVoucherPayment()
		{
			var response = new Dictionary<string, object>();

			try
			{
				var body = Request.Content.ReadAsStringAsync().Result;
				// The body must be a JSON-encoded string literal, quotes included. The same string
				// selects the gateway and is then handed to GetResultProcess.
				var jsonData = JsonConvert.DeserializeObject<String>(body);
				var instancePaymentGateway = SM.AdminPasarelas.Helpers.Helper.CreateInstance(jsonData);
				var resultRequest = instancePaymentGateway.GetResultProcess(jsonData);

				response.Add("success", true);
				response.Add("voucherPayment", resultRequest);
			}
			catch (Exception exception)
			{
				var objLog = new LogProd();
				objLog.AgregarMensajeLogBuilder("GetVoucherPayment", typeof(Controllers.PmsController), exception, true);
				response.Add("success", false);
				response.Add("message", "Ha Ocurrido un error, por favor intentelo mas tarde");
			}

			return Json(response);
		}

		/// <summary>
		/// Has no SessionAuthorize attribute. The ACH gateway calls it with the result in the query
		/// string.
		/// </summary>
		[HttpGet]
		[Route("GetConfirmPayment")]
		public System.Net.Http.HttpResponseMessage GetAchConfirmPayment()
		{
			try
			{
				var queryString = Request.GetQueryNameValuePairs();
				var dqueryString = new Dictionary<string, string>();
				foreach (var item in queryString)
				{
					// Dictionary.Add throws when a parameter name repeats, which sends the request
					// to the 500 reply.
					dqueryString.Add(item.Key, item.Value);
				}

				var instancePaymentGateway = new ACHPayment();
				instancePaymentGateway.GetPaymentProcessConfirm(dqueryString);
				// Answers 200 whenever GetPaymentProcessConfirm returns without throwing.
				return Request.CreateResponse(HttpStatusCode.OK, "Ok");
			}
			catch (Exception)
			{
				return Request.CreateResponse(HttpStatusCode.InternalServerError, "Ha ocurrido un error intentelo mas tarde");
			}
		}

		[HttpPost]
		[Route("GetConfirmKushkiPayment")]
		public System.Net.Http.HttpResponseMessage GetKushkiConfirmPayment()
		{
			try
			{
				// The raw body is kept unparsed because the signature is checked against this
				// exact text.
				var body = Request.Content.ReadAsStringAsync().Result;
				// Solo se acepta el aviso firmado por Kushki con la llave privada del comercio
				string kushkiId = Request.Headers.Contains("X-Kushki-Id") ? Request.Headers.GetValues("X-Kushki-Id").First() : null;
				string firma = Request.Headers.Contains("X-Kushki-Signature") ? Request.Headers.GetValues("X-Kushki-Signature").First() : null;
				// A rejected signature returns 401 before any KushkiPayment is created, so nothing
				// is confirmed.
				if (!KushkiHelper.ValidSignature(kushkiId, body, firma))
					return Request.CreateResponse(HttpStatusCode.Unauthorized, "Firma no valida");
				var instancePaymentGateway = new KushkiPayment();
				instancePaymentGateway.GetPaymentProcessConfirm(body);
				return Request.CreateResponse(HttpStatusCode.OK, "Ok");
			}
			catch (Exception exception)
			{
				var objLog = new LogProd();
				objLog.AgregarMensajeLogBuilder("GetKushkiConfirmPayment", typeof(Controllers.PmsController), exception, true);
				return Request.CreateResponse(HttpStatusCode.InternalServerError, "Ha ocurrido un error intentelo mas tarde");
			}
		}

		/// <summary>
		/// Needs rol-recaudos. For a status other than Pendiente, it builds the confirmation from
		/// the stored data; for a pending one, it asks the gateway to confirm.
		/// </summary>
		[HttpPost]
		[Route("GetDataConfirm")]
		[SessionAuthorize(Roles = "rol-recaudos")]
		public System.Web.Http.Results.JsonResult<Dictionary<string, object>> GetDataConfirm()
		{
			var response = new Dictionary<string, object>();
			try
			{
				var body = Request.Content.ReadAsStringAsync().Result;
				var jsonData = JsonConvert.DeserializeObject<string>(body);
				var paymentResponse = new PaymentResponse(jsonData);

				PaymentConfirmResponse paymentConfirmResponse = null;

				if (paymentResponse.paymentStatus.cod_estado != PaymentResponse.Pendiente)
				{
					paymentConfirmResponse = new PaymentConfirmResponse
					{
						idRecaudo = paymentResponse.paymentData.IdRecaudo,
						transactionState = paymentResponse.paymentStatus.cod_estado,
						message = paymentResponse.paymentResult.message,
						reference_sale = paymentResponse.paymentData.ReferenciasPago != null?
                         paymentResponse.paymentData.ReferenciasPago.Count > 1? paymentResponse.paymentData.ReferenciasPago[1] :  paymentResponse.paymentData.ReferenciasPago.Count == 1? paymentResponse.paymentData.ReferenciasPago[0]:paymentResponse.paymentData.PurchaseId : paymentResponse.paymentData.PurchaseId,
						reference_pol = paymentResponse.paymentData.IdRecaudo,
						payment_method_name = paymentResponse.paymentData.TypePaymentMethod == TypePaymentMethod.TarjetaCredito? "TC" : "PSE",
						date = paymentResponse.paymentResult.date_transaction,
						pse_bank = paymentResponse.paymentData.TypePaymentMethod == TypePaymentMethod.TarjetaCredito
							? paymentResponse.paymentResult.franchise
							: paymentResponse.paymentResult.bank_name,
						bank_id = paymentResponse.paymentData.TypePaymentMethod == TypePaymentMethod.TarjetaCredito
							? (paymentResponse.paymentResult.franchise == "VISA" ? "10" : "28")
							: paymentResponse.paymentResult.bank_code,
						fecProc = paymentResponse.paymentResult.date_transaction.ToString("dd/MM/yyyy HH:mm:ss"),
						cod_pse = paymentResponse.paymentResult.cod_aut.ToString(),
						codRespuesta = paymentResponse.paymentResult.cod_respuesta,
					};
				}
				else
				{
					// The gateway is rebuilt from the stored type and method, so a pending payment
					// is resolved by that same gateway.
					var instancePaymentGateway = SM.AdminPasarelas.Helpers.Helper.CreateInstance(paymentResponse.paymentData.TypePaymentMethod, paymentResponse.paymentData.PaymentMethod);
					paymentConfirmResponse = instancePaymentGateway.PaymentProcessConfirm(jsonData);
				}

				response.Add("success", true);
				response.Add("paymentConfirmResponse", paymentConfirmResponse);
			}
			catch (Exception exception)
			{
				var objLog = new LogProd();
				objLog.AgregarMensajeLogBuilder("GetDataConfirm", typeof(Controllers.PmsController), exception, true);
				response.Add("success", false);
				response.Add("message", "Ha Ocurrido un error, por favor intentelo mas tarde");
			}
			return Json(response);
		}

		/// <summary>
		/// Needs rol-adminPayment. It has no try/catch, so any exception from the helper reaches
		/// Web API unhandled.
		/// </summary>
		[HttpPost]
		[Route("TestDB")]
		[SessionAuthorize(Roles = "rol-adminPayment")]
		public System.Web.Http.Results.JsonResult<String> TestDB()
		{
			var result = PrileTia.Web.PaymentsServer.Helpers.Helper.TestAutorizationCodeMasivo();
			return Json(result);
		}

		/// <summary>
		/// Tries three sources in order: the ASP.NET context stored under MS_HttpContext, then the
		/// self-host RemoteEndpointMessageProperty, then HttpContext.Current. If none is present it
		/// returns null, which then becomes ipAddress. The request defaults to the current one.
		/// </summary>
		private string GetClientIp(HttpRequestMessage request = null)
		{
			request = request ?? Request;

			if (request.Properties.ContainsKey("MS_HttpContext"))
			{
				return ((HttpContextWrapper)request.Properties["MS_HttpContext"]).Request.UserHostAddress;
			}

			if (request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
			{
				RemoteEndpointMessageProperty prop = (RemoteEndpointMessageProperty)request.Properties[RemoteEndpointMessageProperty.Name];
				return prop.Address;
			}

			if (HttpContext.Current != null)
			{
				return HttpContext.Current.Request.UserHostAddress;
			}

			return null;
		}
	}
}
