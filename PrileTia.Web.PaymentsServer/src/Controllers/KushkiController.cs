/*
 * Runs a card or bank-transfer checkout through an external payment gateway. initProcessPayment
 * reads an XML order from the "data" form field, stores it in Session under "dtr", and renders a
 * payment view configured from app settings. The page then posts a gateway token to
 * ProcessTcPayment or ProcessPsePayment, and both read that same Session entry, so
 * initProcessPayment must run first in the same session. Card results go back to the merchant
 * through a self-submitting HTML form, while transfers redirect the browser to the bank.
 * GetKushkiPseResponse handles the browser's return from a transfer, and ConfirmTransaction
 * accepts signed server notifications and forwards the result to the merchant with retries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using System.Xml.Serialization;
using SM.AdminPasarelas.DTOs;
using SM.AdminPasarelas.Helpers;
using SM.AdminPasarelas.Model;
using PrileTia.Utilidades.AdminLog;
using PrileTia.Web.PaymentsServer.Helpers;
using PrileTia.Web.PaymentsServer.Models;
using PrileTia.Web.PaymentsServer.Models.Kushki.Pse;
using PrileTia.Web.PaymentsServer.Models.Kushki.Tc;
using System.Configuration;

namespace PrileTia.Web.PaymentsServer.Controllers
{
    public class KushkiController : Controller
    {
        [HttpPost]
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult initProcessPayment()
        {
            // The "data" field carries the whole order as an XML document. It is read with
            // validation turned off, so no schema is checked, and a malformed document makes
            // Deserialize throw, which nothing in this action catches.
            var data = Request.Form["data"];
            Stream stream = PrileTia.Web.PaymentsServer.Helpers.Helper.GetStreamFromString(data);
            var settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.None;
            var xmlReader = XmlReader.Create(stream, settings);
            XmlSerializer serializer = new XmlSerializer(typeof (KushkiData));
            var dtr = (KushkiData)serializer.Deserialize(xmlReader);
            // The order is kept in Session so the later Process*Payment actions can read it, and a
            // second call in the same session replaces it.
            Session.Add("dtr", dtr);

            // This model is only used for display, with amount and currency taken from
            // purchaseData, and any method other than credit card is labelled as a PSE transfer.
            KushkiDataPayment paymentModel = new KushkiDataPayment
            {
                commerceName = dtr.commerceName,
                description = dtr.additionalObservations,
                ammount = dtr.purchaseData.totalAmount, 
                currency = dtr.purchaseData.currencyCode, 
                paymentMethod =  (dtr.typePaymentMethod == TypePaymentMethod.TARJETACREDITO) ? "Tarjeta de Credito" : "Transferencia PSE", 
                purchaseCode = dtr.purchaseData.purchaseCode
            };


            #region ViewBag Data

            ViewBag.MerchantId = System.Configuration.ConfigurationManager.AppSettings["KushkiPublicMerchantId"];
            // These ViewBag values drive the client script: the gateway mode, the response URL,
            // and which action of this controller receives the token, all chosen by the same
            // card-or-other test.
            ViewBag.PaymentMethod = dtr.typePaymentMethod == TypePaymentMethod.TARJETACREDITO ? "credit-card" : "transfer";
            ViewBag.urlResponse = dtr.typePaymentMethod == TypePaymentMethod.TARJETACREDITO
                                      ? ConfigurationManager.AppSettings["KushkiUrlTcResponse"]
                                      : ConfigurationManager.AppSettings["KushkiUrlPseResponse"];
            ViewBag.urlInitRequest = ConfigurationManager.AppSettings["urlGetTokenEndPoint"];
            ViewBag.controllerRequest = dtr.typePaymentMethod == TypePaymentMethod.TARJETACREDITO
                                            ? "ProcessTcPayment"
                                            : "ProcessPsePayment";
            // "C" uses the current thread culture's currency symbol, not the order's currency
            // code, so 1500.5 under en-US becomes "$1,500.50".
            ViewBag.CurrencyAmount = paymentModel.ammount.ToString("C");

            ViewBag.KushkiLibraryBox = ConfigurationManager.AppSettings["KushkiLibraryBox"];

            #endregion

            return View(paymentModel);
        }


        [HttpPost]
        public ActionResult ProcessTcPayment()
        {
            try
            {
                // Session must hold the order stored by initProcessPayment, otherwise dtr is null
                // and the first member access throws into the catch below.
                var dtr = (KushkiData)Session["dtr"];
                var kushkiToken = Request.Form["kushkiToken"];

                int months = 0;
                // When "months" is missing or not an integer, TryParse fails and a single
                // installment is sent, so "6" sends 6 and "" sends 1.
                bool isMonths = int.TryParse(Request.Form["months"], out months);

                var kushkiHelper = KushkiHelper.getInstance();

                KushkiTcDataResponse response; 
                
                if (isMonths)
                    response = kushkiHelper.ProcessTcPayment(dtr, kushkiToken,months);
                else
                    response = kushkiHelper.ProcessTcPayment(dtr, kushkiToken,1);

                // The result reaches the merchant as a page whose body submits form1 on load, so
                // the browser posts the hidden fields to the order's urlResponse.
                StringBuilder sbHtml = new StringBuilder("");

                sbHtml.Append("<html><head>");
                sbHtml.Append("</head><body onload=\"document.form1.submit();\">");

                sbHtml.Append("<form name=\"form1\" method=\"post\" action=\"" + dtr.urlResponse + "\" >");
                // idRecaudo is always sent, ticketNumber only when the gateway returned one, and
                // code with message only when a code is present.
                sbHtml.Append(string.Format("<input name=\"{0}\" type=\"hidden\" value=\"{1}\">","idRecaudo", dtr.purchaseData.purchaseCode));


                if (!string.IsNullOrEmpty(response.ticketNumber))
                    sbHtml.Append(string.Format("<input name=\"{0}\" type=\"hidden\" value=\"{1}\">","ticketNumber", response.ticketNumber));

                if (!string.IsNullOrEmpty(response.code))
                {
                    sbHtml.Append(string.Format("<input name=\"{0}\" type=\"hidden\" value=\"{1}\">","code", response.code));
                    sbHtml.Append(string.Format("<input name=\"{0}\" type=\"hidden\" value=\"{1}\">","message", response.message));
                }


                sbHtml.Append("</form>");
                sbHtml.Append("</body></html>");
                return Content(sbHtml.ToString(), "text/html");



            }
            catch (Exception exc)
            {
                // After logging, the action falls through to return null, which MVC renders as an
                // empty response instead of the post form.
                LogProd.AgregarMensajeLog("ProcessTcPayment", typeof(ERROR), null, exc, true);
            }
            return null;
        }
            

        [HttpPost]
        public void ProcessPsePayment()
        {
            try
            {
                var dtr = (KushkiData)Session["dtr"];
                var kushkiToken = Request.Form["kushkiToken"];
                // The token is stored on the session order itself because the transfer call takes
                // only the order object.
                dtr.token = kushkiToken;


                KushkiHelper helper = PrileTia.Web.PaymentsServer.Helpers.KushkiHelper.getInstance();

                var response =  helper.ProcessPsePayment(dtr);

                // A non-empty trazabilityCode counts as the gateway accepting the transfer, and
                // the browser then goes to the bank's redirectUrl, otherwise to ErrorTransaction.
                if(!string.IsNullOrEmpty(response.trazabilityCode))
                {
                    Response.Redirect(response.redirectUrl);
                }
                else
                    Response.Redirect(Url.Action("ErrorTransaction"));
            }
            catch (Exception exc) when (!(exc is ThreadAbortException))
            {
                // Response.Redirect ends the request by raising ThreadAbortException, and the
                // catch filter keeps those successful redirects from being logged and redirected
                // again.
                var log = new LogProd();
                log.AgregarMensajeLogBuilder("ProcessPsePayment", typeof(ERROR), exc);
                Response.Redirect(Url.Action("ErrorTransaction"));
            }
        }

        [HttpGet]
        public void GetKushkiPseResponse()
        {
            try
            {
                var kushkiHelper = KushkiHelper.getInstance();
                // The gateway sends the browser back with the transaction token in the query
                // string, and the status looked up from it is copied into codTransaction before
                // confirming with the flag set to false, unlike ConfirmTransaction, which passes
                // true.
                var token = Request.QueryString["token"];
                var status = kushkiHelper.getStatusResult(token);
                var DTR = kushkiHelper.GetKushkiDataResponseDTO(token);
                DTR.codTransaction = status;
                var responseData = kushkiHelper.ProcessPseConfirmTransaction(DTR,false);

                StringBuilder sbHtml = new StringBuilder("");

                sbHtml.Append("<html><head>");
                sbHtml.Append("</head><body onload=\"document.form1.submit();\">");

                // responseData supplies the merchant's return address and the payload, and the
                // payload is attribute-encoded so quotes or angle brackets in it stay inside the
                // hidden input.
                sbHtml.Append("<form name=\"form1\" method=\"post\" action=\"" + responseData["urlResponse"] + "\" >");
                sbHtml.Append(string.Format("<input name=\"{0}\" type=\"hidden\" value=\"{1}\">","data", HttpUtility.HtmlAttributeEncode(responseData["data"].ToString())));
                sbHtml.Append("</form>");
                sbHtml.Append("</body></html>");

                // The page is written straight to the response because the action returns void,
                // and on an exception only a log entry is made, leaving the browser an empty page.
                Response.Write(sbHtml.ToString());


            }
            catch (Exception exc)
            {
                var log = new LogProd();
                log.AgregarMensajeLogBuilder("GetKushkiPseResponse", typeof(ERROR), exc);
            }
        }

        [HttpPost]
        public void ConfirmTransaction()
        {
            try
            {
                /* Solo se acepta el aviso firmado por Kushki con la llave privada del comercio */
                string cuerpo = new StreamReader(Request.InputStream).ReadToEnd();
                // The body is read in full for the signature check and the stream is rewound, so
                // Request.Form below can still parse the same body.
                Request.InputStream.Position = 0;
                if (!KushkiHelper.ValidSignature(Request.Headers["X-Kushki-Id"], cuerpo, Request.Headers["X-Kushki-Signature"]))
                {
                    // A notification whose signature fails the check gets 401 and nothing further
                    // is processed.
                    Response.StatusCode = 401;
                    return;
                }
                var kushkiHelper = KushkiHelper.getInstance();
                var token = Request.Form["token"];
                var DTR = kushkiHelper.GetKushkiDataResponseDTO(token);
                DTR.status = Request.Form["status"];
                // int.Parse and DateTime.Parse throw on missing or malformed fields, which lands
                // in the outer catch and answers 500.
                DTR.transactionCycle = int.Parse(Request.Form["transactionCycle"]);
                DTR.transactionDate = DateTime.Parse(Request.Form["created"]);
                DTR.bankId = Request.Form["bankId"];   
                DTR.codAuth = Request.Form["returnCode"]; 


             // After confirmation, responseData carries the payload and the merchant's urlConfirm
             // address, which the loop below notifies.
             var responseData = kushkiHelper.ProcessPseConfirmTransaction(DTR,true);

                bool tryAgain = true;
                    // Both settings must parse as integers, and timeWaitConfirm is in milliseconds
                    // for Thread.Sleep, so maxTries 3 with 5000 gives up to three posts with a
                    // five-second pause after each failed one, the last included.
                    var timeWaitConfirm = int.Parse(System.Configuration.ConfigurationManager.AppSettings["timeWaitConfirmPaymentFromPP"]);
                    var maxTries = int.Parse(System.Configuration.ConfigurationManager.AppSettings["maxTries"]);
                    var countTries = 0;
                    // The payload is encoded once as UTF-8 so ContentLength matches the bytes
                    // written on every attempt.
                    var data = Encoding.UTF8.GetBytes(responseData["data"].ToString());
                    while (tryAgain && countTries < maxTries)
                    {
                        // A new request is built for each attempt because an HttpWebRequest cannot
                        // be sent twice, and each attempt times out after 10 seconds.
                        var requestConfirm = WebRequest.Create(responseData["urlConfirm"].ToString()) as HttpWebRequest;
                    requestConfirm.Timeout = 10000;
                    requestConfirm.Method = "POST";
                    requestConfirm.ContentLength = data.Length;
                    requestConfirm.ContentType = "text/xml; charset=utf-8";

                    HttpWebResponse response;
                    try
                    {
                        using (Stream requestStream = requestConfirm.GetRequestStream())
                            requestStream.Write(data, 0, data.Length);
                        response = requestConfirm.GetResponse() as HttpWebResponse;
                    }
                    catch (WebException ex)
                    {
                        /* Un error o un tiempo agotado del comercio se reintenta */
                        response = ex.Response as HttpWebResponse;
                    }
                    // A WebException without a response, such as a timeout, leaves response null,
                    // so the null-conditional close skips it.
                    response?.Close();

                        // Only 200 OK ends the loop, and any other status or a null response
                        // retries until maxTries is reached, with this request blocked meanwhile.
                        if (response != null && response.StatusCode == HttpStatusCode.OK)
                        {
                            tryAgain = false;
                        }
                        else
                        {
                            Thread.Sleep(timeWaitConfirm);
                            countTries++;
                        }
                    }
                }
                catch (Exception exc)
                {
                // Any exception, including a failed lookup or parse, answers the notifier with 500
                // and is logged.
                Response.StatusCode = 500;
                var log = new LogProd();
                log.AgregarMensajeLogBuilder("ConfirmTransaction", typeof(ERROR), exc);
            }
        }

        /// <summary>
        /// This is the target of the transfer-failure redirects and renders its default view.
        /// </summary>
        public ActionResult ErrorTransaction()
        {
            return View();
        }
        
    }
}
