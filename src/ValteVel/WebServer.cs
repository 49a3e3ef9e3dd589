/*
 * Runs a local HTTP server on port 5000 that serves a single settings page and accepts that page's
 * form posts and service-control calls. The one instance creates an HttpListener and a worker
 * thread. Start binds the listener and launches Listen on that thread, and Stop halts the listener
 * and joins the thread. Listen gates each request, hands it to Routing, and writes back any body
 * Routing returns. Routing saves posted fields through the Configs types, drives the POS service,
 * or builds the page from CreateHtml, which joins one hidden form per device type with the script
 * that switches between them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using ValteVel.Configs;
using ValteVel.Services;


namespace ValteVel
{
    class WebServer
    {
        /// <summary>
        /// Display names for the device dropdown, in order. Each name with its spaces removed ("Tax
        /// Agent" becomes "TaxAgent") serves as the option value, form id, form action and route,
        /// so it must match the cases in Routing and CreateHtmlForm. Forms are rendered in this
        /// order too.
        /// </summary>
        private string[] deviceTypes = { "Tax Agent", "Printers", "POS", "OPOS"};
        /// <summary>
        /// The constructor is private and this instance is built when the type is first used, so
        /// the process has one listener and one worker thread.
        /// </summary>
        private static WebServer instance = new WebServer();
        public static WebServer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Bound to the two loopback prefixes in Start. Listen loops only while it is listening,
        /// and Stop ends that loop by stopping it.
        /// </summary>
        private HttpListener server;
        /// <summary>
        /// A Thread object can be started only once, so this worker cannot be restarted after Stop.
        /// </summary>
        private Thread webServerThread;
        /// <summary>
        /// Only creates the listener and the thread; nothing is bound or started until Start.
        /// </summary>
        private WebServer()
        {
            server = new HttpListener();
            webServerThread = new Thread(Listen);
        }

        public void Start()
        {
            string[] prefixes = new string[] { "http://localhost:5000/", "http://127.0.0.1:5000/" };
            if (!HttpListener.IsSupported)
            {
                Console.WriteLine("Windows XP SP2 or Server 2003 is required to use the HttpListener class.");
                return;
            }

            // URI prefixes are required,
            // for example "http://contoso.com:8080/index/".
            if (prefixes == null || prefixes.Length == 0)
                throw new ArgumentException("prefixes");

            // Add the prefixes.
            foreach (string s in prefixes)
            {
                server.Prefixes.Add(s);
            }

            try
            {
                // Order matters here: the listener must already be listening when the thread
                // starts, because Listen's loop exits at once while IsListening is false.
                server.Start();
                webServerThread.Start();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Serves one request at a time on the worker thread. GetContext blocks until a request
        /// arrives, so a slow handler delays every later request. After Stop, IsListening turns
        /// false and the GetContext call blocked at that moment throws. The catch below logs it,
        /// and the next check of the loop condition exits.
        /// </summary>
        private void Listen()
        {
            Console.WriteLine("WebServer Listening at http://localhost:5000/ ...");

            while (server.IsListening)
            {
                HttpListenerContext context = null;
                try
                {
                    context = server.GetContext();
                    // Non-local callers always get 403. Local callers may always load the page at
                    // "/". Any other path, including the save and service routes, must also pass
                    // IsFromThisPage: a POST to /POS sent from a page on another site carries a
                    // foreign Origin and is refused before any setting is written.
                    if (!context.Request.IsLocal || (context.Request.RawUrl != "/" && !IsFromThisPage(context.Request)))
                    {
                        context.Response.StatusCode = 403;
                        context.Response.Close();
                        continue;
                    }
                    // Routing returns an empty string for the save and service routes, which
                    // answer by redirect or status code and close the response themselves. Only
                    // the page route returns HTML to be written here.
                    var result = Routing(context);
                    if (!String.IsNullOrEmpty(result))
                    {
                        byte[] buffer = Encoding.UTF8.GetBytes(result);
                        // The length is the UTF-8 byte count, not the character count. The Greek
                        // labels take two bytes per letter, so result.Length would cut the page
                        // short.
                        context.Response.ContentLength64 = buffer.Length;
                        var output = context.Response.OutputStream;
                        output.Write(buffer, 0, buffer.Length);
                        // Closing the output stream finishes and sends the response.
                        output.Close();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    try
                    {
                        context.Response.StatusCode = 500;      //a failed request is answered, else its client waits on it
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        //no context, or its answer had begun
                    }
                }
            }
        }

        // A browser names the page that sent a request in Origin and, when it is another site's, in
        // Sec-Fetch-Site: only this page's own requests may save settings or drive the service.
        private bool IsFromThisPage(HttpListenerRequest request)
        {
            string origin = request.Headers["Origin"];
            string site = request.Headers["Sec-Fetch-Site"];
            return (origin == null || origin == request.Url.GetLeftPart(UriPartial.Authority)) && (site == null || site == "same-origin" || site == "none");
        }

        /// <summary>
        /// Dispatches on the exact RawUrl, so a query string or a trailing slash falls to the
        /// default case and renders the page. Form routes read the url-encoded body and write it
        /// through a Configs type; when the write succeeds they redirect the browser back to the
        /// page and close the response. Service routes report only through status 200 or 500 with
        /// an empty body. Only the default case returns text for Listen to send.
        /// </summary>
        private string Routing(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string responseString = "";
            bool result = false;
            switch (request.RawUrl)
            {
                case "/TaxAgent":
                    response.ContentType = "text/html; charset=utf-8";
                    TaxAgent taxAgent = new TaxAgent();
                    // The SecretKey field is encrypted before it reaches TaxAgent.Write, so the
                    // plain text is not what gets stored. CreateTaxAgentForm decrypts it again for
                    // display, and each save re-encrypts whatever the form posts.
                    if (taxAgent.Write(EncryptValue(ReadFormData(request), "SecretKey")))
                    {
                        // Redirect sets status 302 with a Location of ./, so the browser reloads
                        // the page showing the saved values. Close sends that at once, which is
                        // why this route returns an empty body.
                        response.Redirect("./");
                        response.Close();
                    }
                    break;
                case "/POS":
                    response.ContentType = "text/html; charset=utf-8";
                    Configs.POS pos = new Configs.POS();
                    if (pos.Write(EncryptValue(ReadFormData(request), "SecretID")))
                    {
                        // Runs only after the POS settings were written, so the ini file is built
                        // from the new values.
                        ValteVel.Services.POS.CreateEuronetIni();
                        response.Redirect("./");
                        response.Close();
                    }
                    break;
                case "/Printers":
                    response.ContentType = "text/html; charset=utf-8";
                    Configs.Printers printers = new Configs.Printers();
                    if (printers.Write(ReadFormData(request)))
                    {
                        response.Redirect("./");
                        response.Close();
                    }
                    break;
                case "/OPOS":
                    response.ContentType = "text/html; charset=utf-8";
                    ScaleDev scaleDev = new ScaleDev();
                    DrawerDev drawerDev = new DrawerDev();
                    string[] values = ReadFormData(request);
                    // Both writers get the same field array. Because of &&, a failed scale write
                    // skips the drawer write, and no redirect is sent.
                    if (scaleDev.Write(values) && drawerDev.Write(values))
                    {
                        response.Redirect("./");
                        response.Close();
                    }
                    break;
                // The four service routes are called by the page's xhr helper. It parses a body
                // only when one exists, so an empty body with status 200 is enough for it to log
                // success.
                case "/POS/Install":
                    result = ValteVel.Services.POS.InstallAndStart();
                    response.ContentType = "application/json; charset=utf-8";
                    // The result maps only to the status code; no JSON body is written despite the
                    // content type.
                    response.StatusCode = result ? 200 : 500;
                    response.Close();
                    break;
                case "/POS/Uninstall":
                    result = ValteVel.Services.POS.UnInstallSrv();
                    response.ContentType = "application/json; charset=utf-8";
                    response.StatusCode = result ? 200 : 500;
                    response.Close();
                    break;
                case "/POS/Start":
                    result = ValteVel.Services.POS.StartStopService(true);
                    response.ContentType = "application/json; charset=utf-8";
                    response.StatusCode = result ? 200 : 500;
                    response.Close();
                    break;
                case "/POS/Stop":
                    result = ValteVel.Services.POS.StartStopService(false);
                    response.ContentType = "application/json; charset=utf-8";
                    response.StatusCode = result ? 200 : 500;
                    response.Close();
                    break;
                // Any other local path, including "/" and paths with query strings, gets the full
                // settings page.
                default:
                    response.ContentType = "text/html; charset=utf-8";
                    responseString = CreateHtml();
                    break;
            }

            return responseString;
        }

        /// <summary>
        /// Turns an application/x-www-form-urlencoded body into raw "name=value" strings without
        /// separating names from values. The body is split on '&amp;' first and each pair is
        /// decoded afterwards, so an encoded %26 in a value survives as '&amp;' inside its pair.
        /// Decoding also turns '+' into a space. Example: "DevSn=A%2B1&amp;Port=COM+3" gives
        /// ["DevSn=A+1", "Port=COM 3"]. An empty body gives one empty string. The body is read with
        /// the request's declared encoding.
        /// </summary>
        private string[] ReadFormData(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                return Array.ConvertAll(reader.ReadToEnd().Split(new Char[] { '&' }), HttpUtility.UrlDecode);
            }
        }

        /// <summary>
        /// Replaces, in place, the value of every entry whose text starts with key followed by '=',
        /// and returns the same array. Matching is exact and case-sensitive, so "secretkey=x" is
        /// left as it is. Example with key SecretKey: "SecretKey=abc" becomes "SecretKey=" plus
        /// EncryptPassword("abc"). Substring(key.Length + 1) drops the name and the '=' so only the
        /// value is encrypted. An empty value is still passed to EncryptPassword.
        /// </summary>
        private string[] EncryptValue(string[] values, string key)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i].StartsWith(key + "="))
                    values[i] = key + "=" + Services.POS.EncryptPassword(values[i].Substring(key.Length + 1));
            }
            return values;
        }

        /// <summary>
        /// Builds the whole page: one dropdown option and one hidden form per entry of deviceTypes,
        /// followed by the script. The first option is hidden, disabled and selected, so the
        /// dropdown starts on a prompt and no form shows until a device is picked. The dropdown's
        /// onfocus saves its current value so handleDeviceChange can hide the form shown before.
        /// </summary>
        private string CreateHtml()
        {
            string firstDevice = "<option hidden disabled selected value> -- Choose a device -- </option>";
            string devices = "";
            foreach (var deviceType in deviceTypes)
            {
                var driver = deviceType.Replace(" ", "");
                // The option value is the space-free name, which is also the id CreateHtmlForm
                // gives that form; handleDeviceChange looks the form up by it with getElementById.
                firstDevice += "<option value=" + driver + ">" + deviceType + "</option>";
                devices += CreateHtmlForm(driver);
            }

            string script = CreateScript();
            return $@"<HTML>
                                <head>
                                  <link rel=""icon"" type=""image/x-icon"" href=""https://storage.example/container/app-icon.ico"">
                                  <link href=""https://cdn.jsdelivr.net/npm/bootstrap@5.3.0-alpha3/dist/css/bootstrap.min.css"" rel=""stylesheet"" integrity=""sha384-KK94CHFLLe+nY2dmCWGMq91rCGa5gtU4mk92HdvYe+M/SXH301p5ILy+dN9+nJOZ"" crossorigin=""anonymous"">
                                </head>
                                <BODY class="""">
                                  <div class=""container h-100 d-flex justify-content-center"">
                                      <div class=""w-25 align-self-center text-center m-3"">
                                          <img src=""https://storage.example/container/logo.png"" class=""img-fluid"" alt=""Responsive image"">
                                      </div>
                                      <div class=""w-75 align-self-center"">
                                          <select class=""form-select mb-3"" name=""device"" id=""device"" onfocus=""this.oldValue = this.value;"" onchange=""handleDeviceChange(this,value)"">
                                           {firstDevice}
                                          </select>
                                          {devices}
                                      </div>
                                  </div>
                                </BODY>
                                {script}
                            </HTML>";
        }

        /// <summary>
        /// Client-side handlers. handleDeviceChange shows the form whose id equals the chosen value
        /// and hides the one remembered in oldValue. The three type handlers switch field groups on
        /// and off by the same rules the server uses for their first display. When the machine type
        /// is not "4", handleMachineTypeChange sets Type to "1" and disables that select; a
        /// disabled control is not submitted, so the post then carries no Type field. xhr sends a
        /// GET to a service route and logs the outcome to the console. HandleCancel reloads the
        /// page, which drops unsaved input.
        /// </summary>
        private string CreateScript()
        {
            return @"<script>
                                  function handleTypeChange(element, value) {
                                    let ipGroup = document.getElementById(""IpGroup"");
                                    let portGroup = document.getElementById(""PortGroup"");
                                    
                                    if(value==""1"" || value==""2""){
                                        ipGroup.style.display=""block"";
                                        portGroup.style.display=""none"";
                                    } else {
                                        ipGroup.style.display=""none"";
                                        portGroup.style.display=""block"";
                                    }
                                  }
                                  function handleMachineTypeChange(element,value){
                                    let POStype = document.getElementById(""POStype"");
                                    let onlineSet = document.getElementById(""onlineconnection"");
                                    let serialSet = document.getElementById(""serialconnection"");
                                    let POSbuttons = document.getElementById(""onlinebuttons"");
                                    let VivaSet = document.getElementById(""vivaconnection"");
                                    if(value==""4""){
                                        POStype.removeAttribute(""disabled"");
                                        handlePOSTypeChange(null,null);                                        
                                    } else {
                                        POStype.value =""1"";
                                        POStype.setAttribute(""disabled"","""");
                                        if (value==""5""){
                                            onlineSet.style.display=""none"";
                                            serialSet.style.display=""none"";
                                            POSbuttons.style.display=""none"";
                                            VivaSet.style.display=""block"";
                                        }
                                        else
                                        {
                                            onlineSet.style.display=""block"";
                                            serialSet.style.display=""none"";
                                            POSbuttons.style.display=""none"";
                                            VivaSet.style.display=""none"";
                                        }
                                    }
                                  }
                                  function handlePOSTypeChange(element, value) {
                                    let elvalue = value || document.getElementById(""POStype"").value;
                                    let onlineSet = document.getElementById(""onlineconnection"");
                                    let serialSet = document.getElementById(""serialconnection"");
                                    let machineType = document.getElementById(""TypeMachine"");
                                    let POSbuttons = document.getElementById(""onlinebuttons"");   
                                    let VivaSet = document.getElementById(""vivaconnection"");
                                    if(elvalue==""1""){
                                        if(machineType.value==""5""){
                                            VivaSet.style.display=""block"";
                                            onlineSet.style.display=""none"";
                                            serialSet.style.display=""none"";
                                            POSbuttons.style.display=""none"";
                                        }
                                        else
                                        {
                                            onlineSet.style.display=""block"";
                                            serialSet.style.display=""none"";
                                            POSbuttons.style.display=""block"";
                                            VivaSet.style.display=""none"";    
                                        }
                                    } else {
                                        onlineSet.style.display=""none"";
                                        serialSet.style.display=""block"";
                                        POSbuttons.style.display=""none"";
                                        VivaSet.style.display=""none"";    
                                    }
                                  }
                                  function handleDeviceChange(element, value) {
                                    var oldValue = element.oldValue;

                                    document.getElementById(value).style.display=""block"";
                                    if(!!oldValue){
                                        document.getElementById(element.oldValue).style.display=""none"";
                                    }
                                    element.oldValue = value;
                                    //FillForm(value);
                                  }
                                  function xhr(endpoint) {
                                    var xhr = new XMLHttpRequest();

                                    xhr.open('GET', endpoint, true); 
                                    xhr.onreadystatechange = function () {
                                      if (xhr.readyState === XMLHttpRequest.DONE) {
                                        if (xhr.status === 200) {
                                          var response = xhr.responseText && JSON.parse(xhr.responseText);
                                          console.log(response);
                                        } else {
                                          console.error('XHR request failed. Status:', xhr.status);
                                        }
                                      }
                                    };

                                    xhr.send();
                                  }
                                  function HandleCancel() {
                                        window.location.href = ""./"";
                                  }
                            </script>";
        }

        /// <summary>
        /// Wraps one device's fields in a form that posts to ./{deviceType}: "POS" posts to ./POS,
        /// which arrives as RawUrl "/POS" and hits the Routing case of the same name. The form
        /// starts hidden until its device is picked. An unknown name still yields a form whose body
        /// is the text "Invalid device type". Cancel is a plain button, so it reloads the page
        /// instead of submitting.
        /// </summary>
        private string CreateHtmlForm(string deviceType)
        {
            var htmlFields = "";
            switch (deviceType)
            {
                case "TaxAgent":
                    htmlFields = CreateTaxAgentForm();
                    break;
                case "POS":
                    htmlFields = CreatePOSForm();
                    break;
                case "Printers":
                    htmlFields = CreatePrintersForm();
                    break;
                case "OPOS":
                    htmlFields = CreateOPOSForm();
                    break;
                default:
                    htmlFields = "Invalid device type";
                    break;
            }
            return $@"<form action=""./{deviceType}"" method=""post"" class="""" id={deviceType} style=""display:none"">
                                    {htmlFields}
                                    <div class=""d-flex justify-content-end gap-1""> 
                                        <button type=""submit"" style=""width: 100px;"" class=""btn btn-primary btn-block"">OK</button>
                                        <button type=""button"" style=""width: 100px;"" class=""btn btn-primary btn-block"" onclick=""HandleCancel()"">Cancel</button>
                                     </div>
                                </form>";
        }

        /// <summary>
        /// Reads the stored settings through a new TaxAgent and fills each input with its value,
        /// HTML-encoded so a stored quote or angle bracket shows as text inside the value
        /// attribute. The input names are the field names the posted body carries back to
        /// TaxAgent.Write. The Com Port group shows when Type is "0" and the IP group when Type is
        /// "1" or "2", the same rule handleTypeChange applies. Any other stored Type hides both
        /// groups until the select changes.
        /// </summary>
        private string CreateTaxAgentForm()
        {
            TaxAgent taxAgent = new TaxAgent();

            return $@"<fieldset class=""border p-3 mt-3 mb-3"">
                                        <legend class=""w-auto"">Σύνδεση</legend>
                                        <div class=""row"">
                                            <div class=""form-group col"">
                                                <label for=""Type"">Τύπος</label>
                                                <select class=""form-select w-100"" name=""Type"" id=""Type"" onchange=""handleTypeChange(this,value)"">
                                                    <option value=""1"" {(taxAgent.Type == "1" ? "selected" : "")}>Δικτυακός</option>
                                                    <option value=""0"" {(taxAgent.Type == "0" ? "selected" : "")}>Σειριακός</option>
                                                    <option value=""2"" {(taxAgent.Type == "2" ? "selected" : "")}>Proxy</option>
                                                </select>
                                            </div>
                                            <div style=""display:{(taxAgent.Type == "0" ? "block" : "none")};"" id=""PortGroup"" class=""form-group col"">
                                                <label for=""Port"">Com Port</label>
                                                <input class=""form-control"" type=""text"" id =""Port"" name=""Port"" value=""{HttpUtility.HtmlEncode(taxAgent.Port)}"">
                                            </div>
                                            <div style=""display:{(taxAgent.Type == "1" || taxAgent.Type == "2" ? "block" : "none")};"" id=""IpGroup"" class=""form-group col"">
                                                <label for=""Port"">IP Port</label>
                                                <input class=""form-control"" type=""text"" id =""IpAddress"" name=""IpAddress"" value=""{HttpUtility.HtmlEncode(taxAgent.IpAddress)}"">
                                            </div>
                                        </div>
                                    </fieldset>
                                    <fieldset class=""border p-3 mt-3 mb-3"">
                                        <legend class=""w-auto"">Συσκευή</legend>
                                        <div class=""row"">
                                            <div class=""form-group col"">
                                                <label for=""DevSn"">Serial Number</label>
                                                <input class=""form-control"" type=""text"" id =""DevSn"" name=""DevSn"" value=""{HttpUtility.HtmlEncode(taxAgent.DevSn)}"">
                                            </div>
                                            <div class=""form-group col"">
                                                <label for=""Registration"">Registration Key</label>
                                                <input class=""form-control"" type=""text"" id =""Registration"" name=""Registration"" value=""{HttpUtility.HtmlEncode(taxAgent.Registration)}"">
                                            </div>
                                        </div>
                                    </fieldset>
                                    <fieldset class=""border p-3 mt-3 mb-3"">
                                        <legend class=""w-auto"">Εξυπηρετητής</legend>
                                        <div class=""row"">
                                            <div class=""form-group col"">
                                                <label for=""SServer"">Server</label>
                                                <input class=""form-control"" type=""text"" id =""SServer"" name=""SServer"" value=""{HttpUtility.HtmlEncode(taxAgent.SServer)}"">
                                            </div>
                                            <div class=""form-group col"">
                                                <label for=""Port"">Port</label>
                                                <input class=""form-control"" type=""text"" id =""SPort"" name=""SPort"" value=""{HttpUtility.HtmlEncode(taxAgent.SPort)}"">
                                            </div>
                                        </div>
                                        <div class=""row mt-3"">
                                            <div class=""form-group col"">
                                                <label for=""Port"">Κλειδάριθμος/AES Key</label>
                                                <input class=""form-control"" type=""text"" id =""SPassword"" name=""SPassword"" value=""{HttpUtility.HtmlEncode(taxAgent.SPassword)}"">
                                            </div>
                                        </div>
                                    </fieldset>
                                    <fieldset class=""border p-3 mt-3 mb-3"">
                                        <legend class=""w-auto"">Λογαριασμός</legend>
                                        <div class=""row"">
                                            <div class=""form-group col"">
                                                <label for=""Port"">Registration Number</label>
                                                <input class=""form-control"" type=""text"" id =""RegNumber"" name=""RegNumber"" value=""{HttpUtility.HtmlEncode(taxAgent.RegNumber)}"">
                                            </div>
                                            <div class=""form-group col"">
                                                <label for=""Port"">Secret Key</label>
                                                <input class=""form-control"" type=""text"" id =""SecretKey"" name=""SecretKey"" value=""{HttpUtility.HtmlEncode(Services.POS.DecryptPassword(taxAgent.SecretKey))}"">
                                            </div>
                                        </div>
                                        <div class=""row mt-3"">
                                            <div class=""form-group col"">
                                                <label for=""Port"">Client info</label>
                                                <input class=""form-control"" type=""text"" id =""ClientInfo"" name=""ClientInfo"" value=""{HttpUtility.HtmlEncode(taxAgent.ClientInfo)}"">
                                            </div>
                                        </div>
                                    </fieldset>";
        }

        /// <summary>
        /// Builds the card-terminal form from a new Configs.POS. Machine type "4" is the only one
        /// that enables the Type select. Each connection set starts visible by the rules the script
        /// applies later: the online set when Type is "1" and the machine is not "5", its service
        /// buttons only for machine "4" with Type "1", the serial set for machine "4" with Type
        /// "2", and the client-ID set for machine "5". For example, stored machine "4" with Type
        /// "2" shows only the serial set. Com and Baud store option codes, not the port or rate:
        /// 19200 is saved as "2".
        /// </summary>
        private string CreatePOSForm()
        {
            Configs.POS pos = new Configs.POS();

            return $@"<fieldset class=""border p-3 mt-3 mb-3"">
                                        <legend class=""w-auto"">Μηχανισμός καρτών</legend>
                                        <div class=""row"">
                                            <div class=""form-group col"">
                                                <label for=""Type"">Τύπος μηχανής</label>
                                                <select class=""form-select w-100"" name=""TypeMachine"" id=""TypeMachine"" onchange=""handleMachineTypeChange(this,value)"">
                                                    <option hidden disabled selected value>Choose here</option>
                                                    <option value=""1"" {(pos.TypeMachine == "1" ? "selected" : "")}>Cardlink</option>
                                                    <option value=""2"" {(pos.TypeMachine == "2" ? "selected" : "")}>Epay</option>
                                                    <option value=""3"" {(pos.TypeMachine == "3" ? "selected" : "")}>Εθνική Τράπεζα</option>
                                                    <option value=""4"" {(pos.TypeMachine == "4" ? "selected" : "")}>EDPS</option>
                                                    <option value=""5"" {(pos.TypeMachine == "5" ? "selected" : "")}>Viva</option>
                                                </select>
                                            </div>
                                            <div class=""form-group col"">
                                                <label for=""Type"">Τύπος</label>
                                                <select class=""form-select w-100"" name=""Type"" id=""POStype"" onchange=""handlePOSTypeChange(this,value)"" {(pos.TypeMachine == "4" ? "" : "disabled")}>
                                                    <option value=""1"" {(pos.Type == "1" ? "selected" : "")}>Δικτυακός</option>
                                                    <option value=""2"" {(pos.Type == "2" ? "selected" : "")}>Σειριακός</option>
                                                </select>
                                            </div>
                                        </div>
                                        <fieldset style=""display:{(pos.Type == "1" && pos.TypeMachine!="5" ? "block" : "none")};"" id=""onlineconnection"" class=""border p-3 mt-3 mb-3"">
                                            <legend class=""w-auto"">Σύνδεση</legend>
                                            <div class=""row"">
                                                <div id=""PortGroup"" class=""form-group col"">
                                                    <label for=""Port"">IP Address</label>
                                                    <input class=""form-control"" type=""text"" id =""POSIpAddress"" name=""IpAddress"" value=""{HttpUtility.HtmlEncode(pos.IpAddress)}"">
                                                </div>
                                                <div id=""IpGroup"" class=""form-group col"">
                                                    <label for=""Port"">Port</label>
                                                    <input class=""form-control"" type=""text"" id =""POSport"" name=""Port"" value=""{HttpUtility.HtmlEncode(pos.Port)}"">
                                                </div>
                                            </div>
                                            <div id=""onlinebuttons"" style=""display:{(pos.TypeMachine == "4" && pos.Type == "1" ? "block" : "none")};"">
                                                <div class=""row mt-3"">
                                                    <div class=""form-group col"">
                                                        <button type=""button"" class=""btn btn-secondary w-100"" onclick=""xhr('/POS/Install')"">Εγκατάσταση service</button>
                                                    </div>
                                                    <div class=""form-group col"">
                                                        <button type=""button"" class=""btn btn-secondary w-100"" onclick=""xhr('/POS/Start')"">Έναρξη service</button>
                                                    </div>
                                                </div>
                                                <div class=""row mt-3"">
                                                    <div class=""form-group col"">
                                                        <button type=""button"" class=""btn btn-secondary w-100"" onclick=""xhr('/POS/Uninstall')"">Απεγκατάσταση service</button>
                                                    </div>
                                                    <div class=""form-group col"">
                                                        <button type=""button"" class=""btn btn-secondary w-100"" onclick=""xhr('/POS/Stop')"">Παύση service</button>
                                                    </div>
                                                </div>
                                            <div>
                                        </fieldset>
                                        <fieldset style=""display:{(pos.TypeMachine == "4" && pos.Type == "2" ? "block" : "none")};"" id=""serialconnection"" class=""border p-3 mt-3 mb-3"">
                                            <legend class=""w-auto"">Σύνδεση</legend>
                                            <div class=""row"">
                                                <div class=""form-group col"">
                                                    <label for=""Com"">Comm</label>
                                                    <select class=""form-select"" name=""Com"" id=""Com"">
                                                        <option value=""1"" {(pos.Com == "1" ? "selected" : "")}>Com1</option>
                                                        <option value=""2"" {(pos.Com == "2" ? "selected" : "")}>Com2</option>
                                                        <option value=""3"" {(pos.Com == "3" ? "selected" : "")}>Com3</option>
                                                        <option value=""4"" {(pos.Com == "4" ? "selected" : "")}>Com4</option>
                                                        <option value=""5"" {(pos.Com == "5" ? "selected" : "")}>Com5</option>
                                                        <option value=""6"" {(pos.Com == "6" ? "selected" : "")}>Com6</option>
                                                        <option value=""7"" {(pos.Com == "7" ? "selected" : "")}>Com7</option>
                                                        <option value=""8"" {(pos.Com == "8" ? "selected" : "")}>Com8</option>
                                                    </select>
                                                </div>
                                                <div class=""form-group col"">
                                                    <label for=""Baud"">Baudrate</label>
                                                    <select class=""form-select"" name=""Baud"" id=""Baud"">
                                                        <option value=""1"" {(pos.Baud == "1" ? "selected" : "")}>9600</option>
                                                        <option value=""2"" {(pos.Baud == "2" ? "selected" : "")}>19200</option>
                                                        <option value=""3"" {(pos.Baud == "3" ? "selected" : "")}>115200</option>
                                                    </select>
                                                </div>
                                                </div>
                                            <div class=""row"">
                                                <div id=""PortGroup"" class=""form-group col mt-3"">
                                                    <label for=""Port"">Timeout</label>
                                                    <input class=""form-control"" type=""text"" id =""Timeout"" name=""Timeout"" value=""{HttpUtility.HtmlEncode(pos.Timeout)}"">
                                                </div>
                                            </div>
                                        </fieldset>
                                        <fieldset style=""display:{(pos.TypeMachine == "5" ? "block" : "none")};"" id=""vivaconnection"" class=""border p-3 mt-3 mb-3"">
                                            <legend class=""w-auto"">Σύνδεση</legend>
                                            <div class=""row"">         
                                                <div id = ""ClientIDGroup"" class=""form-group col"">
                                                    <label for=""ClientID"">Client ID</label>
                                                    <input class=""form-control"" type=""text"" id =""POSClientID"" name=""ClientID"" value=""{HttpUtility.HtmlEncode(pos.ClientID)}"">
                                                </div>                                            
                                                <div id = ""SecretIDGroup"" class=""form-group col"">
                                                    <label for=""SecretID"">Secret ID</label>
                                                    <input class=""form-control"" type=""text"" id =""POSSecretID"" name=""SecretID"" value=""{HttpUtility.HtmlEncode(Services.POS.DecryptPassword(pos.SecretID))}"">
                                                </div>        
                                            </div>
                                            <div class=""row"">
                                                <div id=""TerminalIDGroup"" class=""form-group col mt-3"">
                                                    <label for=""TerminalID"">Terminal ID</label>
                                                    <input class=""form-control"" type=""text"" id =""POSTerminalID"" name=""TerminalID"" value=""{HttpUtility.HtmlEncode(pos.TerminalID)}"">
                                                </div>
                                            </div>    
                                        </fieldset>
                                    </fieldset>";
        }

        /// <summary>
        /// Lists the scales and drawers returned by Services.OPOS as options. Each option shows the
        /// dictionary key and submits the dictionary value. The option whose key equals the stored
        /// Scale or Drawer carries the selected attribute; it follows the prompt, so it wins. With
        /// no match, the hidden prompt stays selected. The selects post as Scale and CashDrawer,
        /// which the /OPOS route passes to both writers.
        /// </summary>
        private string CreateOPOSForm()
        {
            ScaleDev scale = new ScaleDev();
            DrawerDev drawer = new DrawerDev();
            var scales = ValteVel.Services.OPOS.GetScales();
            var drawers = ValteVel.Services.OPOS.GetDrawers();
            var htmlScales = "<option hidden disabled selected value>Choose here</option>";
            var htmlDrawers = "<option hidden disabled selected value>Choose here</option>";
            foreach (var scaleName in scales.Keys)
            {
                htmlScales += $@"<option value=""{scales[scaleName]}"" {(scale.Scale == scaleName ? "selected" : "")}>{scaleName}</option>";
            }

            foreach (var drawerName in drawers.Keys)
            {
                htmlDrawers += $@"<option value=""{drawers[drawerName]}"" {(drawer.Drawer == drawerName ? "selected" : "")}>{drawerName}</option>";
            }

            return $@"<fieldset class=""border p-3 mt-3 mb-3"">
                                        <legend class=""w-auto"">Συσκευές OPOS</legend>
                                        <div class=""row mb-3"">
                                            <div class=""form-group col"">
                                                <label for=""Type"">Ζυγός</label>
                                                <select class=""form-select w-100"" name=""Scale"" id=""scale"">
                                                    {htmlScales}
                                                </select>
                                            </div>
                                        </div>
                                        <div class=""row"">
                                            <div class=""form-group col"">
                                                <label for=""Type"">Συρτάρι</label>
                                                <select class=""form-select w-100"" name=""CashDrawer"" id=""drawer"">
                                                    {htmlDrawers}
                                                </select>
                                            </div>
                                        </div>
                                    </fieldset>";
        }

        /// <summary>
        /// Installed printers from Services.Printers become options that show the key and submit
        /// the mapped value as PrinterName. The stored PrinterName is compared with the key to pick
        /// the preselected option; with no match, the hidden prompt stays selected.
        /// </summary>
        private string CreatePrintersForm()
        {
            Configs.Printers printers = new Configs.Printers();
            var printersInstalled = ValteVel.Services.Printers.GetPrinters();
            var htmlPrinters = "<option hidden disabled selected value>Choose here</option>";
            foreach (var printerName in printersInstalled.Keys)
            {
                htmlPrinters += $@"<option value=""{printersInstalled[printerName]}"" {(printers.PrinterName == printerName ? "selected" : "")}>{printerName}</option>";
            }

            return $@"<div class=""row mt-3 mb-3"">
                                        <div class=""form-group col"">
                                            <label for=""Type"">Εκτυπωτής</label>
                                            <select class=""form-select w-50"" name=""PrinterName"" id=""TypeMachine"">
                                                {htmlPrinters}
                                            </select>
                                        </div>
                                    </div>";
        }

        /// <summary>
        /// Stopping the listener makes IsListening false and makes the GetContext call blocked in
        /// Listen throw, so the loop ends. Join then waits for the worker thread to return. If
        /// Start never launched the thread, Join throws and the catch only prints the message.
        /// </summary>
        public void Stop()
        {
            try
            {
                server.Stop();
                webServerThread.Join();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
