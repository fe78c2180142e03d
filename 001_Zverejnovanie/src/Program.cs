/*
 * Wraps the HTTP calls the program makes to a web API: token requests, file uploads, and create,
 * read, update and delete calls for users, customers, persons, contracts, invoices, licences,
 * events and registrations. Every method except UploadFileAsyncGL goes through the shared static
 * client. That client must be created and given its base address and headers before any of these
 * methods runs. UploadFileAsyncGL instead builds its own HttpWebRequest and reads the static Token
 * for its bearer header. HTTP failures are reported inside the returned result object rather than
 * thrown. The token and upload methods also catch exceptions into that object, while the entity
 * methods let network and deserialization exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zverejnovanie.Entity;

namespace Zverejnovanie
{
    public partial class Program
    {
        /// <summary>
        /// Bearer token read by UploadFileAsyncGL when it builds the Authorization header. It must
        /// be assigned before that method runs; a null Token sends the header as just "Bearer ".
        /// </summary>
        public static string Token { get; set; }
        static string TypDokumentu { get; set; }
        static string TypExportu { get; set; }

        /// <summary>
        /// The portal API's client, made anew by each API call. url, constUsername and password
        /// are the url, username and password settings of App.config.
        /// </summary>
        static HttpClient client;
        /// <summary>
        /// These settings are read once, when the type is initialized. A missing key leaves the
        /// field null. UploadInvoiceAsync builds its address from url.
        /// </summary>
        static string url = ConfigurationManager.AppSettings["url"];
        static string constUsername = ConfigurationManager.AppSettings["username"];
        static string password = ConfigurationManager.AppSettings["password"];

        /// <summary>
        /// Posts form-encoded credentials and deserializes the reply body whatever the HTTP status,
        /// so the caller judges success from the returned fields. Any exception leaves a fresh
        /// TokenResult whose Error holds the text from AggregateMessages.
        /// </summary>
        static async Task<TokenResult> GetTokenAsync(string path, FormUrlEncodedContent content)
        {
            TokenResult tokenResult = new TokenResult();
            try
            {
                HttpResponseMessage response = await client.PostAsync(path, content);
                tokenResult = await response.Content.ReadAsAsync<TokenResult>();
            }
            catch (Exception ex)
            {
                tokenResult.Error = ex.AggregateMessages();
            }
            return tokenResult;
        }

        /// <summary>
        /// Same flow as GetTokenAsync, but the dictionary goes as a flat JSON object. For example,
        /// keys username and password with values a and b become {"username":"a","password":"b"}.
        /// </summary>
        static async Task<TokenResult> GetTokenJsonAsync(string path, Dictionary<string, string> data)
        {
            TokenResult tokenResult = new TokenResult();
            var json = JsonConvert.SerializeObject(data);
            try
            {
                HttpResponseMessage response = await client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"));
                tokenResult = await response.Content.ReadAsAsync<TokenResult>();
            }
            catch (Exception ex)
            {
                tokenResult.Error = ex.AggregateMessages();
            }
            return tokenResult;
        }

        /// <summary>
        /// Runs synchronously and does not use the shared client. It hand-builds one
        /// multipart/form-data part named import-file, containing the file's text as
        /// application/xml, and posts it to the given url with the bearer Token. The url parameter
        /// hides the static url field inside this method. Reading the file and creating the request
        /// happen before the try, so their exceptions reach the caller.
        /// </summary>
        static UploadResult UploadFileAsyncGL(string url, string file)
        {
            UploadResult uploadResult = new UploadResult();

            string filename = Path.GetFileName(file);
            // Strips CRLF pairs and tabs, so a line-broken XML file is sent as one line. For
            // example, "<a>\r\n\t<b/>\r\n</a>" becomes "<a><b/></a>". Bare LF line breaks and
            // spaces are kept.
            string fileContent = File.ReadAllText(file).Replace("\r\n","").Replace("\t","");
            

            StringBuilder postData = new StringBuilder();
            string auth = "Bearer " + Token;
            // A fresh GUID string serves as the multipart boundary, a value very unlikely to
            // appear inside the file text.
            string boundary = Guid.NewGuid().ToString();

            HttpWebRequest request;
            request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = string.Format("multipart/form-data; boundary={0}", boundary);
            request.Headers.Add(HttpRequestHeader.Authorization, auth);

            // A part opens with "--" plus the boundary, and the body closes with "--" plus the
            // boundary plus "--". AppendLine ends each line with Environment.NewLine.
            string separator = string.Format("--{0}", boundary);
            postData.AppendLine(separator);
            string contentDispositionHeader = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"", "import-file", filename);
            postData.AppendLine(contentDispositionHeader);
            string contentTypeHeader = "application/xml";
            postData.AppendLine(string.Format("Content-Type: {0}", contentTypeHeader));
            // The empty line separates the part headers from the part body. Without it the XML
            // would be read as another header.
            postData.AppendLine();
            postData.AppendLine(fileContent);
            string endSeparator = string.Format("--{0}--", boundary);
            postData.AppendLine(endSeparator);

            string fixpostdata = postData.ToString();

            // ContentLength must be the UTF-8 byte count, not the character count. A character
            // such as "č" takes two bytes, so the string length would undercount.
            byte[] bytes = Encoding.UTF8.GetBytes(fixpostdata);
            if (bytes != null)
            {
                request.ContentLength = bytes.Length;
            }

            // The body is written in full before the response is requested. HttpWebRequest sends
            // the request only once the request stream is closed by the using block.
            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                HttpWebResponse response = request.GetResponseNoException();
                using (Stream streamResponse = response.GetResponseStream())
                {
                    // Only 200 OK counts as success. Any other status, including other 2xx codes,
                    // yields Result "false", with the status description in Status and the body
                    // text in Message.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {

                        uploadResult.Result = "true";
                        uploadResult.Message = new StreamReader(streamResponse).ReadToEnd();
                    }
                    else
                    {
                        uploadResult.Result = "false";
                        uploadResult.Status = response.StatusDescription;
                        uploadResult.Message = new StreamReader(streamResponse).ReadToEnd();
                    }
                }
                response.Close();
            }
            catch (Exception ex)
            {
                // Every exception raised inside the try, such as a connection or write failure,
                // becomes Result "false", Status "nook", and the same AggregateMessages text in
                // both Error and Message.
                uploadResult.Result = "false";
                uploadResult.Status = "nook";
                uploadResult.Error = ex.AggregateMessages();
                uploadResult.Message = ex.AggregateMessages();
            }


            return uploadResult;
        }

        /// <summary>
        /// Uploads file bytes in one of two shapes, chosen by the client's base address. Result is
        /// set to "false" on any failure. On success the returned object is whatever the server's
        /// body deserializes to.
        /// </summary>
        static async Task<UploadResult> UploadFileAsync(string path, byte[] file, string filename, string elementName = "file")
        {
            UploadResult uploadResult = new UploadResult();

            HttpContent bytes = new ByteArrayContent(file);
            // Base64 uses only letters, digits, "+", "/" and "=", so the text needs no JSON
            // escaping and the ASCII encoding below loses nothing. For example, bytes 1, 2, 3 give
            // {"requestData": "AQID"}.
            string base64file = "{\"requestData\": \"" + Convert.ToBase64String(file) + "\"}";

            try
            {
                // This is an exact string comparison against one fixed base address, trailing
                // slash included. Only that address gets the JSON body; every other address gets
                // the multipart form. A null BaseAddress throws here, and the outer catch reports
                // it as a failed upload.
                if (client.BaseAddress.ToString() == "https://test.socpoist.sk/")
                {
                    HttpResponseMessage response = await client.PostAsync(path, new StringContent(base64file, Encoding.ASCII, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                    }
                    else
                    {
                        // The error body is first tried as an UploadResult. If it cannot be
                        // deserialized, for example a plain-text or HTML error page, the original
                        // instance keeps the raw text in Message.
                        try
                        {
                            uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                        }
                        catch (Exception)
                        {
                            uploadResult.Message = await response.Content.ReadAsStringAsync();
                        }

                        // Guards against a null deserialization result, so the two assignments
                        // below always have an object to write to.
                        if (uploadResult == null)
                            uploadResult = new UploadResult();
                        uploadResult.Result = "false";
                        // The status is written as its number and reason phrase. For example, a
                        // 404 with reason Not Found gives "404 Not Found".
                        uploadResult.Error = ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    // The other branch: the raw bytes go as a single form part named elementName
                    // ("file" by default), carrying the given filename.
                    using (var formData = new MultipartFormDataContent())
                    {
                        formData.Add(bytes, elementName, filename);
                        HttpResponseMessage response = await client.PostAsync(path, formData);
                        if (response.IsSuccessStatusCode)
                        {
                            uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                        }
                        else
                        {
                            try
                            {
                                uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                            }
                            catch (Exception)
                            {
                                uploadResult.Message = await response.Content.ReadAsStringAsync();
                            }

                            if (uploadResult == null)
                                uploadResult = new UploadResult();
                            uploadResult.Result = "false";
                            uploadResult.Error = ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
                        }

                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception from the request or the parsing, including one thrown inside the
                // inner catch, becomes Result "false", Status "nook", with the AggregateMessages
                // text in Error and Message.
                uploadResult.Result = "false";
                uploadResult.Status = "nook";
                uploadResult.Error = ex.AggregateMessages();
                uploadResult.Message = ex.AggregateMessages();
            }

            return uploadResult;
        }

        /// <summary>
        /// Posts a multipart form with a token field and the bytes as an XML file part under a
        /// fixed filename. The path argument is not used as the request address. The reply is
        /// deserialized without checking its status, and only exceptions are recorded, in Error.
        /// </summary>
        static async Task<UploadResult> UploadFileAsyncTest(string path, byte[] file, string token)
        {
            UploadResult uploadResult = new UploadResult();
            
            HttpContent bytes = new ByteArrayContent(file);
            // Marks the file part as application/xml. Without this, ByteArrayContent sends no
            // content type.
            bytes.Headers.ContentType = MediaTypeHeaderValue.Parse("application/xml");
            HttpContent tkn = new StringContent(token);
            HttpContent stringContent = new StringContent(File.ReadAllText(path).Replace("\r\n",""));
            HttpContent fileContent = new StringContent(File.ReadAllText(path),Encoding.UTF8, "application/xml");
            try
            {
                using (var formData = new MultipartFormDataContent())
                {
                    formData.Add(tkn, "token");
                    formData.Add(bytes, "file","fdod_export_DO.xml");

                    // The empty relative URI resolves to the client's BaseAddress itself, so that
                    // base address must be the full upload endpoint.
                    HttpResponseMessage  response = await client.PostAsync("", formData);
                    uploadResult = await response.Content.ReadAsAsync<UploadResult>();

                }
            }
            catch (Exception ex)
            {
                uploadResult.Error = ex.AggregateMessages();
            }

            return uploadResult;
        }

        /// <summary>
        /// Posts a multipart body that the caller has already built. On a non-success status, Error
        /// holds only the reason phrase, and Result is left as the server sent it, or unset.
        /// </summary>
        static async Task<UploadResult> UploadFileAsync(string path, MultipartFormDataContent content)
        {
            UploadResult uploadResult = new UploadResult();

            try
            {
                HttpResponseMessage response = await client.PostAsync(path, content);
                if (response.IsSuccessStatusCode)
                {
                    uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                }
                else
                {
                    try
                    {
                        uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                    }
                    catch (Exception)
                    {
                        uploadResult.Message = await response.Content.ReadAsStringAsync();
                    }
                    // Sets Error after the parse attempt, so Error holds the reason phrase whether
                    // or not the body could be deserialized.
                    uploadResult.Error = response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                uploadResult.Error = ex.AggregateMessages();
            }

            return uploadResult;
        }

        /// <summary>
        /// Sends the reader's whole remaining text as one application/xml body. ReadToEnd runs
        /// before the try, so read failures reach the caller. Error handling matches the multipart
        /// overload above.
        /// </summary>
        static async Task<UploadResult> UploadFileAsync(string path, StreamReader fileContent)
        {
            UploadResult uploadResult = new UploadResult();

            HttpContent content = new StringContent(fileContent.ReadToEnd(), Encoding.UTF8, "application/xml");
            try
            {
                HttpResponseMessage response = await client.PostAsync(path, content);
                if (response.IsSuccessStatusCode)
                {
                    uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                }
                else
                {
                    try
                    {
                        uploadResult = await response.Content.ReadAsAsync<UploadResult>();
                    }
                    catch (Exception)
                    {
                        uploadResult.Message = await response.Content.ReadAsStringAsync();
                    }
                    uploadResult.Error = response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                uploadResult.Error = ex.AggregateMessages();
            }

            return uploadResult;
        }

        /// <summary>
        /// GET that deserializes a customer search on success. On failure it returns an empty
        /// result whose response field holds the raw error body. Unlike the upload methods there is
        /// no try, so network and parse exceptions propagate.
        /// </summary>
        static async Task<CustomerSearchResult> GetCustNoAsync(string path)
        {
            CustomerSearchResult customerResult = new CustomerSearchResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                customerResult = await response.Content.ReadAsAsync<CustomerSearchResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                customerResult.response = errResponse;
            }

            return customerResult;
        }

        /// <summary>
        /// Returns only the first user of the search results. An empty result list yields a blank
        /// UserResult. A failed request yields a UserResult whose Response holds the error body,
        /// which is how the caller tells the two cases apart.
        /// </summary>
        static async Task<UserResult> GetUserAsync(string path)
        {
            UserSearchResult result = new UserSearchResult();
            UserResult user = new UserResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                result = await response.Content.ReadAsAsync<UserSearchResult>();
                // With more than one match, the remaining users are dropped.
                if (result.results.Length > 0)
                {
                    user = result.results[0];
                }
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                user.Response = errResponse;
            }

            return user;
        }

        /// <summary>
        /// PUTs the user as JSON. On success it returns the server's copy; otherwise it returns an
        /// empty UserResult carrying the error body in Response.
        /// </summary>
        static async Task<UserResult> UpdateUserAsync(string path, User user)
        {
            UserResult userResult = new UserResult();
            StringContent postUser = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PutAsync(path, postUser);
            if (response.IsSuccessStatusCode)
            {
                userResult = await response.Content.ReadAsAsync<UserResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                userResult.Response = errResponse;
            }

            return userResult;
        }

        /// <summary>
        /// On success the returned object is empty, with a null Response, because the delete reply
        /// body is not read. Only a failure fills Response with the error body.
        /// </summary>
        static async Task<UserResult> DeleteUserAsync(string path)
        {
            UserResult userResult = new UserResult();
            HttpResponseMessage response = await client.DeleteAsync(path);
            if (!response.IsSuccessStatusCode)
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                userResult.Response = errResponse;
            }

            return userResult;
        }

        /// <summary>
        /// Issues a GET to the given path. A success is reported by setting Response to the literal
        /// "success"; a failure sets Response to the error body.
        /// </summary>
        static async Task<UserResult> ResetPwdAsync(string path)
        {
            UserResult userResult = new UserResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                userResult.Response = "success";
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                userResult.Response = errResponse;
            }

            return userResult;
        }

        /// <summary>
        /// POSTs the customer as JSON and returns the created record on success. On failure it
        /// returns an empty CustomerResult holding the error body in Response.
        /// </summary>
        static async Task<CustomerResult> CreateCustomerAsync(string path, Customer customer)
        {
            CustomerResult customerResult = new CustomerResult();
            StringContent postCustomer = new StringContent(JsonConvert.SerializeObject(customer), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(path, postCustomer);
            if (response.IsSuccessStatusCode)
            {
                customerResult = await response.Content.ReadAsAsync<CustomerResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                customerResult.Response = errResponse;
            }

            return customerResult;
        }

        /// <summary>
        /// Same as CreateCustomerAsync, but uses PUT so the given path addresses an existing
        /// customer.
        /// </summary>
        static async Task<CustomerResult> UpdateCustomerAsync(string path, Customer customer)
        {
            CustomerResult customerResult = new CustomerResult();
            StringContent postCustomer = new StringContent(JsonConvert.SerializeObject(customer), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PutAsync(path, postCustomer);
            if (response.IsSuccessStatusCode)
            {
                customerResult = await response.Content.ReadAsAsync<CustomerResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                customerResult.Response = errResponse;
            }

            return customerResult;
        }

        /// <summary>
        /// Success returns an empty CustomerResult. Failure puts the error body in Response.
        /// </summary>
        static async Task<CustomerResult> DeleteCustomerAsync(string path)
        {
            CustomerResult customerResult = new CustomerResult();
            HttpResponseMessage response = await client.DeleteAsync(path);
            if (!response.IsSuccessStatusCode)
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                customerResult.Response = errResponse;
            }

            return customerResult;
        }

        /// <summary>
        /// Builds a new active user from a person and POSTs it as JSON.
        /// </summary>
        static async Task<UserResult> SendUserAsync(string path, Person person)
        {
            User user = new User();
            UserResult userResult = new UserResult();
            // The person's username becomes the username, and the person's user field becomes the
            // email. Every user created here has is_active set to true.
            user.username = person.username;
            user.email = person.user;
            user.is_active = true;

            StringContent postUser = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(path, postUser);
            if (response.IsSuccessStatusCode)
            {
                userResult = await response.Content.ReadAsAsync<UserResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                userResult.Response = errResponse;
            }

            return userResult;
        }

        /// <summary>
        /// GET that returns the deserialized person search on success. On failure the raw error
        /// body goes in the response field.
        /// </summary>
        static async Task<PersonSearchResult> GetPersonAsync(string path)
        {
            PersonSearchResult personResult = new PersonSearchResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                personResult = await response.Content.ReadAsAsync<PersonSearchResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                personResult.response = errResponse;
            }
            
            return personResult;
        }

        /// <summary>
        /// Success returns an empty PersonResult. Failure puts the error body in Response.
        /// </summary>
        static async Task<PersonResult> DeletePersonAsync(string path)
        {
            PersonResult personResult = new PersonResult();
            HttpResponseMessage response = await client.DeleteAsync(path);
            if (!response.IsSuccessStatusCode)
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                personResult.Response = errResponse;
            }

            return personResult;
        }

        /// <summary>
        /// POSTs the person as JSON and returns the created record, or an empty result holding the
        /// error body.
        /// </summary>
        static async Task<PersonResult> SendPersonAsync(string path, Person person)
        {
            PersonResult personResult = new PersonResult();
            StringContent postPerson = new StringContent(JsonConvert.SerializeObject(person), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(path, postPerson);
            if (response.IsSuccessStatusCode)
            {
                personResult = await response.Content.ReadAsAsync<PersonResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                personResult.Response = errResponse;
            }

            return personResult;
        }

        /// <summary>
        /// POSTs the contract as JSON and returns the created record, or an empty result holding
        /// the error body.
        /// </summary>
        static async Task<ContractResult> SendContractAsync(string path, Contract contract)
        {
            ContractResult contractResult = new ContractResult();
            StringContent postContract = new StringContent(JsonConvert.SerializeObject(contract), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(path, postContract);
            if (response.IsSuccessStatusCode)
            {
                contractResult = await response.Content.ReadAsAsync<ContractResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                contractResult.Response = errResponse;
            }

            return contractResult;
        }

        /// <summary>
        /// GET that returns the whole contract search on success. On failure the error body goes in
        /// the response field.
        /// </summary>
        static async Task<ContractSearchResult> GetContractsAsync(string path)
        {
            ContractSearchResult contractResult = new ContractSearchResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                contractResult = await response.Content.ReadAsAsync<ContractSearchResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                contractResult.response = errResponse;
            }

            return contractResult;
        }

        /// <summary>
        /// GET that returns the whole invoice search on success. On failure the error body goes in
        /// the response field.
        /// </summary>
        static async Task<InvoiceSearchResult> GetInvoicesAsync(string path)
        {
            InvoiceSearchResult invoiceResult = new InvoiceSearchResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                invoiceResult = await response.Content.ReadAsAsync<InvoiceSearchResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                invoiceResult.response = errResponse;
            }

            return invoiceResult;
        }

        /// <summary>
        /// Success returns an empty ContractResult. Failure puts the error body in Response.
        /// </summary>
        static async Task<ContractResult> DeleteContractAsync(string path)
        {
            ContractResult contractResult = new ContractResult();
            HttpResponseMessage response = await client.DeleteAsync(path);
            if (!response.IsSuccessStatusCode)
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                contractResult.Response = errResponse;
            }

            return contractResult;
        }

        /// <summary>
        /// Success returns an empty InvoiceResult. Failure puts the error body in Response.
        /// </summary>
        static async Task<InvoiceResult> DeleteInvoiceAsync(string path)
        {
            InvoiceResult invoiceResult = new InvoiceResult();
            HttpResponseMessage response = await client.DeleteAsync(path);
            if (!response.IsSuccessStatusCode)
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                invoiceResult.Response = errResponse;
            }

            return invoiceResult;
        }

        /// <summary>
        /// POSTs the licence as JSON and returns the created record, or an empty result holding the
        /// error body.
        /// </summary>
        static async Task<LicenseResult> SendLicenseAsync(string path, License license)
        {
            LicenseResult licenseResult = new LicenseResult();
            StringContent postUser = new StringContent(JsonConvert.SerializeObject(license), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(path, postUser);
            if (response.IsSuccessStatusCode)
            {
                licenseResult = await response.Content.ReadAsAsync<LicenseResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                licenseResult.Response = errResponse;
            }

            return licenseResult;
        }

        /// <summary>
        /// Returns the first event of a search. An empty list gives a blank Event; a failed request
        /// gives an Event whose response holds the error body.
        /// </summary>
        static async Task<Event> GetEventAsync(string path)
        {
            Event evResult = new Event();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                EventSearchResult result = await response.Content.ReadAsAsync<EventSearchResult>();
                if (result.results.Length > 0)
                {
                    evResult = result.results[0];
                }
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                evResult.response = errResponse;
            }

            return evResult;
        }

        /// <summary>
        /// GET that returns the ratings on success. On failure the raw error body goes in the
        /// response field.
        /// </summary>
        static async Task<EventRatingsResult> GetEventRatingsAsync(string path)
        {
            EventRatingsResult erResult = new EventRatingsResult();
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                erResult = await response.Content.ReadAsAsync<EventRatingsResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                erResult.response = errResponse;
            }

            return erResult;
        }

        /// <summary>
        /// Sends an event as multipart form fields, with an optional local file as the attachment.
        /// The update flag chooses PUT (true) or POST (false) to the same path.
        /// </summary>
        static async Task<EventResult> UploadEventAsync(string path, Event ev, bool update)
        {
            EventResult eventResult = new EventResult();

            using (var formData = new MultipartFormDataContent())
            {
                // StringContent rejects a null string, so name, description, time, duration,
                // price_per_person and location must all be non-null. The resulting exception is
                // not caught here and reaches the caller.
                formData.Add(new StringContent(ev.original_id.ToString()), "original_id");
                formData.Add(new StringContent(ev.name), "name");
                formData.Add(new StringContent(ev.description), "description");
                formData.Add(new StringContent(ev.time), "time");
                formData.Add(new StringContent(ev.duration), "duration");
                formData.Add(new StringContent(ev.price_per_person), "price_per_person");
                formData.Add(new StringContent(ev.location), "location");
                formData.Add(new StringContent(ev.max_participant_count.ToString()), "max_participant_count");
                formData.Add(new StringContent(ev.registered_participant_count.ToString()), "registered_participant_count");
                // Numeric and flag values are sent as their ToString text.
                formData.Add(new StringContent(ev.is_registration_open.ToString()), "is_registration_open");

                // attachment is a local file path. Only a non-empty path causes the file to be
                // read and sent, under its file name. A missing file throws to the caller.
                if (!string.IsNullOrEmpty(ev.attachment))
                {
                    HttpContent bytes = new ByteArrayContent(File.ReadAllBytes(ev.attachment));
                    formData.Add(bytes, "attachment", Path.GetFileName(ev.attachment));
                }
                // attachment_label is always sent, as an empty string when there is no label,
                // unlike the attachment part itself.
                formData.Add(new StringContent((!string.IsNullOrEmpty(ev.attachment_label) ? ev.attachment_label : "")), "attachment_label");
                formData.Add(new StringContent(ev.is_rating_open.ToString()), "is_rating_open");



                HttpResponseMessage response = null;
                // The same form body serves both create (POST) and update (PUT). The caller must
                // pass a path that fits the chosen method.
                if (update)
                    response = await client.PutAsync(path, formData);
                else
                    response = await client.PostAsync(path, formData);

                if (response.IsSuccessStatusCode)
                {
                    eventResult = await response.Content.ReadAsAsync<EventResult>();
                }
                else
                {
                    string errResponse = await response.Content.ReadAsStringAsync();
                    eventResult.Response = errResponse;
                }

                return eventResult;
            }
        }

        /// <summary>
        /// Every array this method returns has at least one element. A blank element means the
        /// search found nothing; an element with Response set means the request failed. A caller
        /// therefore must not treat the array length as the number of registrations.
        /// </summary>
        static async Task<Zverejnovanie.Entity.Registration[]> GetRegistrationsAsync(string path)
        {
            HttpResponseMessage response = await client.GetAsync(path);
            if (response.IsSuccessStatusCode)
            {
                RegSearchResult result = await response.Content.ReadAsAsync<RegSearchResult>();
                if (result.results.Length > 0)
                    return result.results;
                else return new Entity.Registration[] { new Entity.Registration() };
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                return new Entity.Registration[] { new Entity.Registration() {Response = errResponse } };
            }
        }

        /// <summary>
        /// PUTs the registration as JSON and returns the updated record, or an empty RegResult
        /// holding the error body.
        /// </summary>
        static async Task<RegResult> UpdateRegAsync(string path, Zverejnovanie.Entity.Registration registration)
        {

            RegResult regResult = new RegResult();
            StringContent postReg = new StringContent(JsonConvert.SerializeObject(registration), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PutAsync(path, postReg);
            if (response.IsSuccessStatusCode)
            {
                regResult = await response.Content.ReadAsAsync<RegResult>();
            }
            else
            {
                string errResponse = await response.Content.ReadAsStringAsync();
                regResult.Response = errResponse;
            }

            return regResult;
        }

        /// <summary>
        /// Uploads an invoice with its PDF as multipart form data. The PDF is read from the local
        /// pdf_file path before the form is built, so a missing file throws to the caller. On
        /// success the server's invoice is returned; on failure the same invoice object comes back
        /// with its response field set.
        /// </summary>
        static async Task<Invoice> UploadInvoiceAsync(Invoice invoice)
        {
           
            HttpContent bytes = new ByteArrayContent(File.ReadAllBytes(invoice.pdf_file));
            using (var formData = new MultipartFormDataContent())
            {
                formData.Add(new StringContent(invoice.customer.ToString()), "customer");
                formData.Add(new StringContent(invoice.invoice_number), "invoice_number");
                formData.Add(new StringContent(invoice.subject), "subject");
                formData.Add(new StringContent(invoice.issue_date), "issue_date");
                formData.Add(new StringContent(invoice.due_date), "due_date");
                formData.Add(new StringContent(invoice.price), "price");
                formData.Add(bytes, "pdf_file", Path.GetFileName(invoice.pdf_file));

                // The address is built from the configured url field rather than a path argument.
                // Being absolute, it takes precedence over the client's BaseAddress. The setting
                // must end with "/"; a url ending in api would otherwise give "apiinvoices/".
                HttpResponseMessage response = await client.PostAsync(url + "invoices/", formData);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Invoice>();
                }
                else
                {
                    // StatusCode.ToString gives the enum name, so a 400 reads as "BadRequest: "
                    // followed by the body text. Result blocks until that body has been read.
                    invoice.response = response.StatusCode.ToString() + ": " + response.Content.ReadAsStringAsync().Result;
                    return invoice;

                }
            }
        }

    }
}
