/*
 * A helper that talks to the payment gateway's REST API. It sends card payments and Pse payments,
 * queries a transaction's status, and builds XML confirmations that are posted to a merchant URL.
 * One instance is shared, and it fetches the bank list once when it is built. ProcessPsePayment
 * stores the request and the reply through a service resolved from the container. Later,
 * ProcessPseConfirmTransaction reads that stored request by token, updates the reply and returns a
 * dictionary. SendConfirmNotification hands that dictionary to NotifyCommerce, which POSTs it on a
 * background thread with retries.
 */
using RestSharp;
using System;
using System.Configuration;
using System.Net;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using SM.AdminPasarelas.DTOs;
using SM.AdminPasarelas.Model;
using SM.AdminPasarelas.Services;
using SM.AdminPasarelas.IoC;
using Autofac;
using PrileTia.Web.PaymentsServer.Models;
using PrileTia.Web.PaymentsServer.Models.Kushki;
using PrileTia.Web.PaymentsServer.Models.Kushki.Tc;
using PrileTia.Web.PaymentsServer.Models.Kushki.Pse;
using System.Collections.Generic;
using System.Security.Cryptography;
using SM.AdminPasarelas.DAO.Repositorios;
using System.Linq;
using System.Xml.Serialization;

namespace PrileTia.Web.PaymentsServer.Helpers
{

    public class KushkiHelper
    {
        /// <summary>
        /// Created lazily in getInstance, under a lock, so the bank list is fetched once.
        /// </summary>
        private static KushkiHelper _instance = null;
        /// <summary>
        /// Guards the creation of _instance, so that calls racing on first use build one helper and
        /// make one bank-list request.
        /// </summary>
        private static readonly object _lockInstance = new object();
        /// <summary>
        /// Read by ProcessPseConfirmTransaction to turn a bank code into a bank name. It stays null
        /// if the reply deserializes to null.
        /// </summary>
        private List<KushkiBankModel> bankList = null;

        private static KushkiServices GetService()
        {
            // Resolves the service from the shared container on every call, because the helper
            // keeps no reference to it.
            return AdminIOCServices.Container.Resolve<KushkiServices>();
        }

        private KushkiHelper()
        {
            // This makes a network call, so the first getInstance call pays for it. If it throws,
            // _instance stays null and the next getInstance call tries again.
            bankList = getBankLst();
        }

        public static string ByteArrayToString(byte[] ba)
        {
            // Appends two lowercase hex digits per byte, so the bytes {0x0A, 0xFF} give "0aff".
            // The capacity is exactly twice the input length.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        internal static bool ValidSignature(string kushkiId, string body, string signature)
        {
            // The HMAC key is the ASCII bytes of the private merchant id setting.
            byte[] keyByte = new System.Text.ASCIIEncoding().GetBytes(ConfigurationManager.AppSettings["KushkiPrivateMerchantId"]);
            HMACSHA256 hmacsha256 = new HMACSHA256(keyByte);

            // The signed message is the body, a dot, then the id, so body "{}" and id "abc" give
            // "{}.abc".
            string messageString = body + "." + kushkiId;
            byte[] messageBytes = new System.Text.ASCIIEncoding().GetBytes(messageString);
            byte[] bytes = hmacsha256.ComputeHash(messageBytes);
            string generatedSignature = KushkiHelper.ByteArrayToString(bytes);
            // This is an exact, case-sensitive comparison, so a signature in uppercase hex does
            // not match the lowercase one built here.
            if (generatedSignature == signature)
            {
                return true;            
            }
            return false;
        }

        public static KushkiHelper getInstance()
        {
            lock (_lockInstance)
            {
                if (_instance == null)
                {
                    _instance = new KushkiHelper();
                }
            }
            return _instance;
        }

        public KushkiTcDataResponse ProcessTcPayment(KushkiData dataRequest, string token, int Months = 1)
        {
            var client = new RestClient(ConfigurationManager.AppSettings["KushkiProcessTcPayment"]);           
            var request = new RestRequest(Method.POST);
            var kushkiRequest = new KushkiTcDataRequest(dataRequest);
            // Months is 1 when the caller passes none.
            kushkiRequest.Months = Months;
            kushkiRequest.Token = token;
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(kushkiRequest);            
            request.AddHeader("content-type", "application/json");
            // The private merchant id authenticates the charge. The bank list and the status query
            // use the public id instead.
            request.AddHeader("Private-Merchant-Id", ConfigurationManager.AppSettings["KushkiPrivateMerchantId"]);
            
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            KushkiTcDataResponse respuesta = new KushkiTcDataResponse();
            // An empty body deserializes to null, and it is replaced by an empty response so that
            // the field copies below cannot throw.
            KushkiTcDataResponse cuerpo = JsonConvert.DeserializeObject<KushkiTcDataResponse>(response.Content) ?? new KushkiTcDataResponse();
            // Only 201 and 200 count as success. On success only ticketNumber is copied, otherwise
            // only code and message, so callers can tell the outcome by which fields are set.
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                respuesta.ticketNumber = cuerpo.ticketNumber;
            }
            else
            {
                respuesta.code = cuerpo.code;
                respuesta.message = cuerpo.message;
            }
            return respuesta;

        }

        /// <summary>
        /// Returns at once; the POST of this result to the confirm URL runs on a separate thread
        /// that nothing waits on or joins.
        /// </summary>
        internal void SendConfirmNotification(Dictionary<string, object> ksr)
        {
            var notify = new System.Threading.ThreadStart(() => NotifyCommerce(ksr));
            var thNotify = new System.Threading.Thread(notify);
            thNotify.Start();
        }
        /// <summary>
        /// Retries the confirmation POST up to maxTries times, sleeping
        /// timeWaitConfirmPaymentFromPP milliseconds after each non-200 reply, error or timeout.
        /// </summary>
        private void NotifyCommerce(Dictionary<string, object> ksr)   
        {
            bool sendNotification = true;
            int timeWait = int.Parse(ConfigurationManager.AppSettings["timeWaitConfirmPaymentFromPP"]);
            int maxTries = int.Parse(ConfigurationManager.AppSettings["maxTries"]);
            int numTries = 0;
            // The body is encoded once and reused on every try. ContentLength is its UTF-8 byte
            // count, not its character count.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(ksr["data"].ToString());
            // A null urlConfirm skips the loop, so nothing is sent. For example, with maxTries 3
            // and a wait of 2000 there are at most three POSTs and 6 s of sleep, because the wait
            // also follows the last failed try.
            while (sendNotification && numTries < maxTries && ksr["urlConfirm"] != null)
            {
                var request = WebRequest.Create(ksr["urlConfirm"].ToString()) as HttpWebRequest;
                // Each attempt waits at most 10 s.
                request.Timeout = 10000;
                request.Method = "POST";
                request.ContentLength = data.Length;
                request.ContentType = "text/xml; charset=utf-8";
                HttpWebResponse response;
                try
                {
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    // GetResponse throws WebException for 4xx/5xx and timeouts; those are retried too.
                    response = request.GetResponse() as HttpWebResponse;
                }
                catch (WebException ex)
                {
                    // An HTTP error reply such as 404 or 500 keeps its response. A timeout or
                    // connection failure has none, so the response is null and the try counts as a
                    // failure.
                    response = ex.Response as HttpWebResponse;
                }
                // Closing frees the connection. StatusCode is still read from the closed response
                // object.
                response?.Close();
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    sendNotification = false;
                }
                else
                {
                    System.Threading.Thread.Sleep(timeWait);
                    numTries = numTries + 1;
                }
            }
        }

        public KushkiPseDataResponse ProcessPsePayment(KushkiData dataRequest)
        {
            //Redondeo de Decimales:            
            dataRequest.purchaseData.totalAmount = decimal.Round(dataRequest.purchaseData.totalAmount);
            dataRequest.purchaseData.subTotalAmount = decimal.Round(dataRequest.purchaseData.subTotalAmount);
            dataRequest.purchaseData.iva = decimal.Round(dataRequest.purchaseData.iva);



            RepositoryKushki repo = new RepositoryKushki();

            KushkiDataRequestDTO dataPersiste = new KushkiDataRequestDTO(dataRequest);

            var srv = GetService();
            // The request is stored before the gateway call, so a record exists even if the call
            // fails. ProcessPseConfirmTransaction later finds this record by token.
            srv.InsertKushkiDataRequestDTO(dataPersiste);

            var client = new RestClient(ConfigurationManager.AppSettings["KushkiProcessPsePayment"]);            
            var request = new RestRequest(Method.POST);
            var kushkiRequest = new KushkiPseDataRequest(dataRequest);
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(kushkiRequest);            
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Private-Merchant-Id", ConfigurationManager.AppSettings["KushkiPrivateMerchantId"]);
            
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            // A null deserialization becomes an empty response, so the record below can still be
            // built.
            KushkiPseDataResponse respuesta = Newtonsoft.Json.JsonConvert.DeserializeObject<KushkiPseDataResponse>(response.Content) ?? new KushkiPseDataResponse();
            // A reply record is stored for every call, whatever the gateway answered. It is keyed
            // by the purchase code and token and stamped with the local time.
            KushkiDataResponseDTO dataPersiste2 = new KushkiDataResponseDTO
            {
                idRecaudo = dataRequest.purchaseData.purchaseCode,
                token = dataRequest.token,
                urlRedirect = respuesta.redirectUrl,
                trazabilityCode = respuesta.trazabilityCode,
                code = respuesta.code,
                message = respuesta.message,
                fec_proc = DateTime.Now
            };
            srv.InsertKushkiDataResponseDTO(dataPersiste2);

            return respuesta;
        }

        private List<KushkiBankModel> getBankLst()
        {
            var client = new RestClient(ConfigurationManager.AppSettings["KushkiBankLst"]);            
            var request = new RestRequest(Method.GET);            
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Public-Merchant-Id", ConfigurationManager.AppSettings["KushkiPublicMerchantId"]);
            IRestResponse response = client.Execute(request);
            // This may return null when the body is empty. The bank-name lookup tolerates a null
            // list.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<KushkiBankModel>>(response.Content);
        }

        public string getStatusResult(string token)
        {
            // The token is appended directly to the configured URL, so a base of ".../status/" and
            // a token of "t1" give ".../status/t1".
            var client = new RestClient(ConfigurationManager.AppSettings["KushkiGetStatus"] + token);
            var request = new RestRequest(Method.GET);
            request.AddHeader("content-type", "application/json");
            request.AddHeader("Public-Merchant-Id", ConfigurationManager.AppSettings["KushkiPublicMerchantId"]);
            IRestResponse response = client.Execute(request);
            KushkiPseShortResult respuesta = Newtonsoft.Json.JsonConvert.DeserializeObject<KushkiPseShortResult>(response.Content) ?? new KushkiPseShortResult();
            // The ticket number wins, and the status is returned only when there is no ticket
            // number.
            if (!string.IsNullOrEmpty(respuesta.ticketNumber)) return respuesta.ticketNumber; else return respuesta.status;
        }

        public KushkiDataResponseDTO GetKushkiDataResponseDTO(string token)
        {
            return GetService().GetKushkiDataResponseDTOByToken(token);
        }


        internal Dictionary<string, object> ProcessPseConfirmTransaction(KushkiDataResponseDTO kdr, bool confirm = true)
        {
            var srv = GetService();

            // The stored request, found by the reply's token, supplies both target URLs and the
            // amounts.
            var drequest = srv.GetKushkiDataRequestDTOByToken(kdr.token);
            // The incoming reply data is persisted before the notification is built.
            srv.UpdateKushkiDataResponseDTO(kdr);
            // confirm picks the confirmation URL, otherwise the response URL. The dictionary key
            // below follows the same choice.
            string urlSave = confirm ? drequest.urlConfirm : drequest.urlResponse;
            KushkiServiceResponse sr = new KushkiServiceResponse();
            sr.idRecaudo = kdr.idRecaudo;
            sr.status = kdr.status;
            // A missing transaction date is replaced with the current local time.
            sr.transactionDate = kdr.transactionDate == null ? DateTime.Now : (DateTime)kdr.transactionDate;
            sr.cus = kdr.trazabilityCode;
            sr.transactionCycle = kdr.transactionCycle;
            sr.bankId = kdr.bankId;                       
            sr.codAuth = kdr.codAuth;
            // The gateway's code wins, and codTransaction is used only when code is null or empty.
            sr.codRespuesta = string.IsNullOrEmpty(kdr.code) ? kdr.codTransaction : kdr.code;
            sr.amount = drequest.totalAmmount;
            sr.iva = drequest.iva;
            // A bank code missing from the cached list (or no list) gives an empty name.
            sr.bankName = string.IsNullOrEmpty(kdr.bankId) ? "" : bankList?.Where(b => b.code == kdr.bankId).FirstOrDefault()?.name ?? "";


            Dictionary<string, object> result = new Dictionary<string, object>();
            XmlSerializer ser = new XmlSerializer(sr.GetType());
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding the
            // xsi and xsd declarations to the root element.
            ns.Add("", "");
            System.IO.MemoryStream mem = new System.IO.MemoryStream();
            ser.Serialize(mem, sr, ns);
            // Rewinds the stream so that the reader starts at the first byte written.
            mem.Position = 0;
            System.IO.StreamReader sreader = new System.IO.StreamReader(mem, System.Text.Encoding.UTF8);
            string xml = sreader.ReadToEnd();
            // Removes the XML declaration line, which the serializer ends with the platform's line
            // ending.
            xml = xml.Replace("<?xml version=\"1.0\"?>" + Environment.NewLine, "");

            // Only one URL key is added, either urlConfirm or urlResponse. NotifyCommerce looks up
            // urlConfirm and data by key.
            if (confirm) result.Add("urlConfirm", urlSave); else result.Add("urlResponse", urlSave);
            result.Add("data", xml);
            return result;
        }
    }
}
