/*
 * Acts as a COM-visible Windows Forms control through which a host program sends XML payment
 * orders for signing and upload, and fetches account history and document statuses as XML files.
 * Each public call first makes sure a static sessionId exists, obtaining it through loginSSO,
 * which signs a challenge from the SSO host and exchanges the resulting auth code at the web host.
 * GetJson and PostJson send every request and turn any response carrying errorCode or
 * errorDescription into a WebRequestException; error code "555" makes the caller drop the session,
 * log in again and retry once. The static isPressedPassword4Sign flag tracks whether the
 * CommonAvCryptMail storage was opened with a password prompt, and each public call's finally
 * block logs out and shuts it down when the flag is set. Results are written as timestamped files
 * under a temp folder, and the file path is returned.
 */
using Avest.bee.base_;
using dotNetAmi.crypt;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using NLog.Config;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace AxLDD2
{
    /// <summary>
    /// The COM attributes expose the class under the ProgId "LDD2" with ILDD2 as its default
    /// interface, and ClassInterfaceType.None keeps members outside ILDD2 off the COM surface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("A0000003-B003-C003-D003-F00000000003"), ProgId("LDD2"), ComDefaultInterface(typeof(ILDD2)), ComVisible(true)]
    public class LDD2 : UserControl, ILDD2
    {
        /// <summary>
        /// Static, so one session is shared by every instance in the process; it stays set across
        /// calls until a "555" error forces a fresh login.
        /// </summary>
        private static string sessionId = null;
        /// <summary>
        /// Set to true right after CommonAvCryptMail.Init and Login succeed, and reset in each
        /// public method's finally block, where it decides whether Logout and Shutdown run.
        /// </summary>
        private static bool isPressedPassword4Sign = false;

        /// <summary>
        /// The relative paths below are appended to these host values with no separator, so each
        /// host value must end with one.
        /// </summary>
        private static string BASE_SSO_HOST;
        private static string BASE_WEB_HOST;
        private static string DEFAULT_TYPE_SIGN;

        /// <summary>
        /// Relative endpoints; the ones ending in "=" or "?" expect a value or a query string to be
        /// appended directly.
        /// </summary>
        private const string getSignDataAddsUrl = "client-api/sign/get-sign-data";
        private const string authAddsUrl = "client-api/sign/auth";
        private const string getAccessTokenAddsUrl = "client-api/get-access-token?authCode=";
        private const string addPaymentOrderAddsUrl = "client-api/docs/add-payment-order";
        private const string getDocDataAddsUrl = "client-api/docs/get-doc-data?docId=";
        private const string addDocSignAddsUrl = "client-api/docs/add-doc-sign";
        private const string getAccountHistoryAddsUrl = "client-api/get-account-history?";
        private const string getDocsStatusesAddsUrl = "client-api/docs/get-doc-statuses?";

        /// <summary>
        /// Constructor-built folders: TEMP_DIR_REQ holds request and answer XML files, and
        /// TEMP_DIR_LOGS is only created here.
        /// </summary>
        private static string TEMP_DIR = null;
        private static string TEMP_DIR_REQ = null;
        private static string TEMP_DIR_LOGS = null;

        /// <summary>
        /// Single JSON helper shared by all requests; its content type is fixed at
        /// "application/json".
        /// </summary>
        private static WebHelper webHelperJson = new WebHelper("application/json");

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Backs the PROPERTIES section read in the constructor and written by setupConfig.
        /// </summary>
        private static IniFile iniFile = null;

        private static string appVersion;

        /// <summary>
        /// Every new instance reassigns all the static settings, so the last constructed control
        /// determines the hosts and folders that every instance uses.
        /// </summary>
        public LDD2()
        {
            String mainFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
            appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The result is the system temp path with any "file:\" prefix stripped, followed by an
            // LDD2_TMP subfolder; Directory.CreateDirectory does nothing if the folder already
            // exists.
            TEMP_DIR = Path.GetTempPath().Replace("file:\\", "") + "LDD2_TMP" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(TEMP_DIR);

            TEMP_DIR_REQ = TEMP_DIR + "REQ" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(TEMP_DIR_REQ);

            TEMP_DIR_LOGS = TEMP_DIR + "LOGS" + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(TEMP_DIR_LOGS);

            // The ini file and NLog.config are looked up in the folder that holds this assembly,
            // not in the working directory.
            String iniPath = mainFolder + "AxLDD2.ini";
            iniFile = new IniFile(iniPath);

            // Инициализация Кофигурации логирования
            LogManager.Configuration = new XmlLoggingConfiguration(mainFolder + "NLog.config", true);

            // чтение настроек из файла
            BASE_WEB_HOST = iniFile.Read("BASE_WEB_HOST", "PROPERTIES");
            logger.Info("BASE_WEB_HOST=" + BASE_WEB_HOST);

            BASE_SSO_HOST = iniFile.Read("BASE_SSO_HOST", "PROPERTIES");
            logger.Info("BASE_SSO_HOST=" + BASE_SSO_HOST);

            // An absent ini key leaves these fields holding whatever IniFile.Read returns for it.
            DEFAULT_TYPE_SIGN = iniFile.Read("DEFAULT_TYPE_SIGN", "PROPERTIES");
        }



        /// <summary>
        /// Sends a GET, logs the raw body and returns it as a dynamic JSON object, throwing
        /// WebRequestException when the server reports an error in the body.
        /// </summary>
        private dynamic GetJson(String fullUrl)
        {
            logger.Info("===========================> APP_VERSION=" + getAppVersion() + "   METHOD = GetJson");
            logger.Info("URL=" + fullUrl);

            // String.Format with no arguments returns the URL text as it is.
            Uri uri = new Uri(String.Format(fullUrl));
            var json = webHelperJson.GetRequest(uri);
            logger.Info("RESULT=" + json);
            dynamic ret = JsonConvert.DeserializeObject(json);
            // On a dynamic JObject, a missing property reads as null, so an error is raised only
            // when the server includes errorCode or errorDescription.
            if (ret.errorCode != null || ret.errorDescription != null)
            {
                throw new WebRequestException((string)ret.errorCode, (string)ret.errorDescription);
            }
            return ret;
        }

        /// <summary>
        /// Mirrors GetJson for POST; the request body is logged before sending, so signatures and
        /// document data reach the log.
        /// </summary>
        private dynamic PostJson(String fullUrl, String json)
        {
            logger.Info("===========================> APP_VERSION=" + getAppVersion() + "   METHOD = PostJson");
            logger.Info("URL=" + fullUrl);
            logger.Info("BODY=" + json);

            Uri uri = new Uri(String.Format(fullUrl));
            var resultJson = webHelperJson.PostRequest(uri, json);
            logger.Info("RESULT=" + resultJson);
            dynamic ret = JsonConvert.DeserializeObject(resultJson);
            if (ret.errorCode != null || ret.errorDescription != null)
            {
                throw new WebRequestException((string)ret.errorCode, (string)ret.errorDescription);
            }
            return ret;
        }

        /// <summary>
        /// Returns the SHA-256 of the bytes as 64 uppercase hex characters with no separators.
        /// </summary>
        private String getHashSha256(byte[] bytes)
        {
            using (SHA256 mySHA256 = SHA256.Create())
            {
                var bHash = mySHA256.ComputeHash(bytes);
                // BitConverter gives uppercase pairs joined by dashes, for example bytes {0xAB,
                // 0x01} become "AB-01" and then "AB01" once the dashes are removed.
                return BitConverter.ToString(bHash).Replace("-", "");
            }
        }

        /// <summary>
        /// Wraps the JSON in an object whose "?xml" member becomes the XML declaration and whose
        /// "result" member becomes the root element, so {"a":1} becomes &lt;?xml version="1.0"
        /// standalone="no"?&gt;&lt;result&gt;&lt;a&gt;1&lt;/a&gt;&lt;/result&gt;.
        /// </summary>
        private XmlDocument json2Xml(String json)
        {
            json = @"{
                       '?xml': {
                                    '@version': '1.0',
                                    '@standalone': 'no'
                               },
                       'result': " + json + "}";
            return JsonConvert.DeserializeXmlNode(json);
        }

        /// <summary>
        /// The login takes three round trips: fetch signData from SSO, post its signature to SSO
        /// for an authCode, then exchange that code at the web host for the sessionId that is
        /// returned.
        /// </summary>
        private String loginSSO()
        {
            // signData arrives Base64-encoded and is signed in its decoded byte form, while the
            // original Base64 text is sent back unchanged.
            dynamic signDataResponse = GetJson(BASE_SSO_HOST + getSignDataAddsUrl);

            String signData = signDataResponse.signData;
            byte[] signDataBytes = Convert.FromBase64String(signData);

            // The storage is opened only once per call chain; setting the flag here tells the
            // calling method's finally block to log out.
            if (!isPressedPassword4Sign)
            {
                //инициализация хранилища
                CommonAvCryptMail.Init();
                //вызов формы ввода пароля
                CommonAvCryptMail.Login();
                isPressedPassword4Sign = true;
            }
            //создание подписи
            byte[] avestSign = CommonAvCryptMail.SignData(signDataBytes);
            String base64Sign = Convert.ToBase64String(avestSign);


            // A dynamic JObject lets the request fields be set as properties; it serialises to
            // {"signData":...,"sign":...,"type":"Avest"}.
            dynamic obj = new JObject(); //Newtonsoft.Json.Linq
            obj.signData = signData;
            obj.sign = base64Sign;
            obj.type = "Avest";

            String json = JsonConvert.SerializeObject(obj);

            dynamic authResponse = PostJson(BASE_SSO_HOST + authAddsUrl, json);
            String authCode = authResponse.authCode;

            // The authCode is appended to the query string without escaping.
            dynamic accessResponse = GetJson(BASE_WEB_HOST + getAccessTokenAddsUrl + authCode);
            return accessResponse.sessionId;
        }

        /// <summary>
        /// Returns the path of a copy of the input XML. Each child element of the root gets DOC_ID and
        /// STATUS attributes ("OK" or "ER"), plus ER_DESCR on failure.
        /// </summary>
        public String addDocs(String path2XmlData)
        {
            // The hash below is computed over the UTF-8 bytes of this text, so the value entered
            // by the user must come from the same content in the same encoding.
            String xmlString = File.ReadAllText(path2XmlData, Encoding.UTF8);

            // The request copy is saved before the hash check, so it exists even if the user
            // cancels or enters a wrong hash; the second-resolution timestamp means two calls in
            // the same second share one file name.
            var tempFileReq = TEMP_DIR_REQ + "REQUEST__addDocs___" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".xml";
            File.WriteAllText(tempFileReq, xmlString);

            var hash = getHashSha256(Encoding.UTF8.GetBytes(xmlString));
            logger.Info("Рассчитан проверочный хеш: " + hash);

            // Cancelling the dialog throws, and nothing is sent.
            InputBoxFormResult result = InputBoxForm.Show("Введите проверочный хеш из 1C:", "Подтверждение проверного хеша", "");

            if (!result.OK)
            {
                throw new Exception("Действие подтверждения проверного хеша отменено пользователем");
            }
            logger.Info("Введен проверочный хеш: " + result.Text);

            // The comparison ignores case, so lowercase hex input is accepted.
            if (!hash.ToUpper().Equals(result.Text.ToUpper()))
            {
                throw new Exception("Несовпадение проверочного хеша");
            }

            XmlDocument xmlDoc;
            try
            {
                // Parsing happens only after the hash is confirmed, and a parse failure is
                // rethrown with only its message.
                xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlString);
            }
            catch (Exception e)
            {
                string msg = "Ошибка преобразования пакета платежных поручений к формату XML : " + e.Message;
                logger.Error(msg + "\n" + e.StackTrace);
                throw new Exception(msg);
            }

            try
            {
                //1.Откроем сессию в SSO сервере    
                if (sessionId == null)
                {
                    // Runs only when no session is cached; a cached session skips the SSO signing
                    // and the password prompt here.
                    sessionId = loginSSO();
                    logger.Info("sessionId получен");
                }

                // Needed when the session was cached, because loginSSO, which would otherwise open
                // the storage, was skipped; each document below is signed with it.
                if (!isPressedPassword4Sign)
                {
                    //инициализация хранилища
                    CommonAvCryptMail.Init();
                    //вызов формы ввода пароля
                    CommonAvCryptMail.Login();

                    isPressedPassword4Sign = true;
                }

                XmlElement root = xmlDoc.DocumentElement;
                // Each direct child element of the root is one payment order, handled on its own
                // so that one failure does not stop the rest.
                foreach (XmlNode xmlDocNode in root.SelectNodes("*"))
                {
                    String status = null;
                    String er_desc = null;

                    String docId = null;
                    try
                    {
                        // A child without an N_PL element makes SelectSingleNode return null, and
                        // the resulting exception marks only that child as "ER".
                        var nPl = xmlDocNode.SelectSingleNode("N_PL").InnerText;

                        var xmlAttribute = xmlDoc.CreateAttribute("N_PL");
                        xmlAttribute.Value = nPl;
                        xmlDocNode.Attributes.SetNamedItem(xmlAttribute);

                        // The uploaded XML includes the N_PL attribute just added to the node.
                        byte[] bytes = Encoding.UTF8.GetBytes(xmlDocNode.OuterXml);
                        String base64Data = Convert.ToBase64String(bytes);

                        dynamic obj = new JObject(); //Newtonsoft.Json.Linq
                        obj.docData = base64Data;
                        var dataRequestJson = JsonConvert.SerializeObject(obj);

                        //2.Отправка xml & Получение "Номер подтверждающего документа" : docId
                        dynamic addResponse;

                        try
                        {
                            // Only error code "555" triggers a new login and one retry; any other
                            // WebRequestException, or a failure of the retry, marks this document
                            // "ER".
                            addResponse = PostJson(BASE_WEB_HOST + addPaymentOrderAddsUrl, dataRequestJson);
                        }
                        catch (WebRequestException e)
                        {
                            if (!"555".Equals(e.getErrorCode()))
                            {
                                throw e;
                            }
                            logger.Warn(e.getErrorCode() + ":" + e.getErrorDescription());

                            // Clearing the field first means that if loginSSO throws, later calls
                            // start with no session and log in anew.
                            sessionId = null;
                            sessionId = loginSSO();
                            logger.Info("sessionId получен");

                            //2.Отправка xml & Получение "Номер подтверждающего документа" : docId
                            addResponse = PostJson(BASE_WEB_HOST + addPaymentOrderAddsUrl, dataRequestJson);
                        }



                        // If any step before this line fails, docId stays null and the DOC_ID
                        // attribute below receives null.
                        docId = addResponse.docId;

                        //3.Получение данных документа по docId
                        dynamic docData = GetJson(BASE_WEB_HOST + getDocDataAddsUrl + docId);

                        //4.Подписание документа методами Avest(docData,type==Avest,psid)
                        String docDataBase64 = docData.docData;

                        // The server's document bytes are decoded and signed, not the XML that was
                        // uploaded, and the original Base64 text is posted back alongside the
                        // signature.
                        byte[] byteDocData = Convert.FromBase64String(docDataBase64);

                        String psid = docData.psid;

                        //создание подписи
                        byte[] avestSign = CommonAvCryptMail.SignData(byteDocData);
                        String base64Sign = Convert.ToBase64String(avestSign);

                        dynamic objAddDocSignReq = new JObject(); //Newtonsoft.Json.Linq
                        objAddDocSignReq.docData = docDataBase64;
                        objAddDocSignReq.sign = base64Sign;
                        objAddDocSignReq.psid = psid;
                        objAddDocSignReq.docId = docId;
                        String addDocSignReq = JsonConvert.SerializeObject(objAddDocSignReq);

                        // The response is used only for its error check inside PostJson.
                        PostJson(BASE_WEB_HOST + addDocSignAddsUrl, addDocSignReq);

                        status = "OK";
                    }
                    catch (Exception e)
                    {
                        // Caught per document, so errors, including a second "555" from a retried
                        // request, become attributes instead of stopping the batch.
                        logger.Error("Ошибка документа: " + xmlDocNode.OuterXml);
                        logger.Error(e.Message + "\n" + e.StackTrace);
                        status = "ER";
                        er_desc = e.Message;
                    }

                    // SetNamedItem replaces any existing DOC_ID, STATUS or ER_DESCR attribute, so
                    // input that already carries these attributes is overwritten.
                    var xmlAttribute_DOC_ID = xmlDoc.CreateAttribute("DOC_ID");
                    xmlAttribute_DOC_ID.Value = docId;
                    xmlDocNode.Attributes.SetNamedItem(xmlAttribute_DOC_ID);

                    var xmlAttribute_STATUS = xmlDoc.CreateAttribute("STATUS");
                    xmlAttribute_STATUS.Value = status;
                    xmlDocNode.Attributes.SetNamedItem(xmlAttribute_STATUS);

                    // ER_DESCR is added only when a failure message exists and is non-empty;
                    // successful documents never get it.
                    if (er_desc != null && !"".Equals(er_desc))
                    {
                        var xmlAttribute_ER_DESCR = xmlDoc.CreateAttribute("ER_DESCR");
                        xmlAttribute_ER_DESCR.Value = er_desc;
                        xmlDocNode.Attributes.SetNamedItem(xmlAttribute_ER_DESCR);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only by failures outside the per-document catch, such as the first
                // login; the answer file is then not written.
                string msg = "Ошибка LDD2: " + e.Message;
                logger.Error(msg + "\n" + e.StackTrace);
                throw new Exception(msg);
            }
            finally
            {
                // Runs on success and failure alike, so every call ends with the storage closed,
                // and the next signing call prompts for the password again.
                if (isPressedPassword4Sign)
                {
                    isPressedPassword4Sign = false;
                    try
                    {
                        CommonAvCryptMail.Logout();
                        CommonAvCryptMail.Shutdown();
                    }
                    catch (Exception e)
                    {
                        string msg = "Ошибка AVEST: " + e.Message;
                        logger.Error(msg + "\n" + e.StackTrace);
                    }
                }
            }

            // The answer file holds the whole input document with the added attributes, and its
            // path is what the caller receives.
            var tempFile = TEMP_DIR_REQ + "ASNWER___addDocs___" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".xml";
            File.WriteAllText(tempFile, xmlDoc.OuterXml);
            return tempFile;
        }

        /// <summary>
        /// Parameters are passed straight into the query string without escaping, so the caller
        /// supplies them in the form the server expects.
        /// </summary>
        public String getAccountHistory(String unp, String account, String currency, String dateFrom, String dateTo)
        {
            try
            {
                //1.Откроем сессию в SSO сервере    
                if (sessionId == null)
                {
                    sessionId = loginSSO();
                    logger.Info("sessionId получен");
                }

                // The query comes out as "unp=U&account=A&currency=C&dateFrom=F&dateTo=T" for the
                // values U, A, C, F and T.
                String urlParams = "";
                urlParams += "unp=" + unp + "&";
                urlParams += "account=" + account + "&";
                urlParams += "currency=" + currency + "&";
                urlParams += "dateFrom=" + dateFrom + "&";
                urlParams += "dateTo=" + dateTo;

                //2.Запрос
                dynamic response;

                // Follows the same "555" retry pattern as addDocs, and a second failure is wrapped
                // by the outer catch.
                try
                {
                    response = GetJson(BASE_WEB_HOST + getAccountHistoryAddsUrl + urlParams);
                }
                catch (WebRequestException e)
                {
                    if (!"555".Equals(e.getErrorCode()))
                    {
                        throw e;
                    }
                    logger.Warn(e.getErrorCode() + ":" + e.getErrorDescription());

                    sessionId = null;
                    sessionId = loginSSO();
                    logger.Info("sessionId получен");

                    response = GetJson(BASE_WEB_HOST + getAccountHistoryAddsUrl + urlParams);
                }

                // The dynamic response is serialised back to JSON so that json2Xml can wrap it
                // under a result root.
                String json = JsonConvert.SerializeObject(response);
                //DESERIALIZE JSON TO XML
                String xml = json2Xml(json).OuterXml;

                var tempFile = TEMP_DIR_REQ + "ASNWER___getAccountHistory___" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".xml";
                File.WriteAllText(tempFile, xml);
                return tempFile;
            }
            catch (Exception e)
            {
                string msg = "Ошибка LDD2: " + e.Message;
                logger.Error(msg + "\n" + e.StackTrace);
                throw new Exception(msg);
            }
            finally
            {
                if (isPressedPassword4Sign)
                {
                    isPressedPassword4Sign = false;
                    try
                    {
                        CommonAvCryptMail.Logout();
                        CommonAvCryptMail.Shutdown();
                    }
                    catch (Exception e)
                    {
                        string msg = "Ошибка AVEST: " + e.Message;
                        logger.Error(msg + "\n" + e.StackTrace);
                    }
                }
            }
        }



        /// <summary>
        /// Built the same way as getAccountHistory, differing only in the endpoint, the query
        /// parameters and the answer file name.
        /// </summary>
        public String getDocsStatuses(String unp, String date)
        {
            try
            {
                //1.Откроем сессию в SSO сервере    
                if (sessionId == null)
                {
                    sessionId = loginSSO();
                    logger.Info("sessionId получен");
                }

                // The query comes out as "unp=U&date=D".
                String urlParams = "";
                urlParams += "unp=" + unp + "&";
                urlParams += "date=" + date;

                //2.Запрос
                dynamic response;

                try
                {
                    response = GetJson(BASE_WEB_HOST + getDocsStatusesAddsUrl + urlParams);
                }
                catch (WebRequestException e)
                {
                    if (!"555".Equals(e.getErrorCode()))
                    {
                        throw e;
                    }
                    logger.Warn(e.getErrorCode() + ":" + e.getErrorDescription());

                    sessionId = null;
                    sessionId = loginSSO();
                    logger.Info("sessionId получен");

                    response = GetJson(BASE_WEB_HOST + getDocsStatusesAddsUrl + urlParams);
                }

                // The round trip from JSON to XML places the response fields inside the result
                // root element.
                String json = JsonConvert.SerializeObject(response);
                //DESERIALIZE JSON TO XML
                String xml = json2Xml(json).OuterXml;

                var tempFile = TEMP_DIR_REQ + "ASNWER___getDocsStatuses___" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".xml";
                File.WriteAllText(tempFile, xml);
                return tempFile;
            }
            catch (Exception e)
            {
                string msg = "Ошибка LDD2: " + e.Message;
                logger.Error(msg + "\n" + e.StackTrace);
                throw new Exception(msg);
            }
            finally
            {
                if (isPressedPassword4Sign)
                {
                    isPressedPassword4Sign = false;
                    try
                    {
                        CommonAvCryptMail.Logout();
                        CommonAvCryptMail.Shutdown();
                    }
                    catch (Exception e)
                    {
                        string msg = "Ошибка AVEST: " + e.Message;
                        logger.Error(msg + "\n" + e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Each recognised key updates both the static field and the ini file, and the keys are
        /// checked independently; any other key is only logged.
        /// </summary>
        public void setupConfig(String propertyKey, String propertyValue)
        {
            logger.Info("setupConfig:   propertyKey=" + propertyKey + "   propertyValue=" + propertyValue);

            // Only "ENIGMA" and "AVEST" are accepted, with exact case; any other value throws
            // before anything is stored.
            if ("DEFAULT_TYPE_SIGN".Equals(propertyKey))
            {
                //ENIGMA, AVEST
                if (!"ENIGMA".Equals(propertyValue) && !"AVEST".Equals(propertyValue))
                {
                    throw new Exception("Ошибка установки конфигурации по умолчанию. Тип подписи м.б. один из: ENIGMA, AVEST");
                }
                DEFAULT_TYPE_SIGN = propertyValue;
                iniFile.Write("DEFAULT_TYPE_SIGN", propertyValue, "PROPERTIES");
            }

            // A new host takes effect immediately for the static URLs, but an already cached
            // sessionId is kept.
            if ("BASE_WEB_HOST".Equals(propertyKey))
            {
                BASE_WEB_HOST = propertyValue;
                iniFile.Write("BASE_WEB_HOST", propertyValue, "PROPERTIES");
            }

            if ("BASE_SSO_HOST".Equals(propertyKey))
            {
                BASE_SSO_HOST = propertyValue;
                iniFile.Write("BASE_SSO_HOST", propertyValue, "PROPERTIES");
            }
        }

        /// <summary>
        /// Получение версии компонента
        /// </summary>
        /// <returns></returns>
        public static String getAppVersion()
        {
            // Returns null until the first instance has been constructed.
            return appVersion;
        }
    }
}
