/*
 * Processes one input file chosen by its name and writes a results XML file next to it. A name
 * that contains a digit is read as a customer number, and that customer's login, persons, invoices
 * and customer record are deleted. The names invoices.xml, customers.xml, contracts.xml,
 * contractsadd.xml, persons.xml, users.xml and events.xml are deserialized into their list types,
 * and each item is pushed through the async helper calls. Source customer numbers pass through
 * GetCustNo, whose result is sent in their place, and a result of 0 or less counts as not found.
 * Each outcome becomes a success or error element under a results root, and a finally block saves
 * that report even when loading or processing fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using NLog;
using System.Data.SqlClient;
using System.Data;
using System.Xml.Linq;
using System.Security.Cryptography;

namespace Zverejnovanie
{
    public partial class Program
    {
        /// <summary>
        /// The parameter serves as the load path, as the dispatch key and as the stem of the output
        /// name. The switch compares the whole string exactly, so a name with a directory part or
        /// different casing matches no case. Such a file is still loaded, and an empty results
        /// document is saved for it. Helper failures are read from each result object rather than
        /// caught as exceptions, except where a case throws on purpose.
        /// </summary>
        public static async Task uploadFileAsync(string file)
        {
            // Used only by the named-file branch, where it is loaded from disk and its InnerXml is
            // handed to an XmlSerializer.
            XmlDocument doc = new XmlDocument();
            // Report that is built up during the run. Each child of the results root is either a
            // success element or an error element, and an error element carries a message plus a
            // nested error element with the raw response text or a short category such as "Upload
            // error".
            XDocument xml = new XDocument(new XElement("results"));

            // file name is a customer number: delete the customer and its data
            if (file.Any(char.IsDigit))
            {
                // Any digit anywhere in the name sends control here, so none of the dispatch names
                // below may contain one. Everything inside this try stops at the first exception.
                // Deletions that already went through stay done, and the catch adds a single error
                // element for the failure.
                try
                {
                    // The whole name must parse as an Int32. "4711" gives 4711, but "4711.xml"
                    // makes int.Parse throw a FormatException, which the catch reports, and the
                    // report is then saved as "4711.xml.xml.out".
                    int id = int.Parse(file);
                    // The mapped number is what the person, invoice and customer lookups and
                    // deletions use. The login name below keeps the source number.
                    int docCustomer = await GetCustNo(id);

                    // With a mapping result of 0 or less, nothing is deleted and a single error
                    // element records that the customer number could not be obtained.
                    if (docCustomer > 0)
                    {

                        // Login names follow the pattern "statutar" plus the source customer
                        // number, so id 4711 looks up "statutar4711". This is the same pattern
                        // customers.xml and persons.xml use when they create the login.
                        UserResult user = await GetUser("statutar" + id.ToString());
                        // An Id above 0 means the login was found. When it is missing, the failure
                        // is reported but the deletion still goes on with persons, invoices and
                        // the customer.
                        if (user.Id > 0)
                        {
                            // DeleteUser is judged by its Response text. A null or empty Response
                            // counts as success, and any text is logged as the failure reason.
                            UserResult removeResult = await DeleteUser(user.Id);
                            if (!String.IsNullOrEmpty(removeResult.Response))
                            {
                                xml.Root.Add(
                                    new XElement("error",
                                    new XElement("customer", id.ToString()),
                                    new XElement("message", "Nepodarilo sa vymazať uživateľa: " + "statutar" + id.ToString()),
                                    new XElement("error", removeResult.Response)));
                            }
                            else
                            {
                                xml.Root.Add(
                                    new XElement("success",
                                    new XElement("customer", id.ToString()),
                                    new XElement("user", "statutar" + id.ToString()),
                                    new XElement("message", "Uživateľ úspešne vymazaný.")));
                            }
                        }
                        else
                        {
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("customer", id.ToString()),
                                new XElement("message", "Nepodarilo sa nájsť uživateľa."),
                                new XElement("error", "User not found error")));
                        }

                        // Persons are fetched by the mapped customer number and deleted one at a
                        // time. A failed deletion is logged and the loop goes on with the next
                        // person, unlike persons.xml, which throws and stops on the first failure.
                        List<Person> persons = await GetPersons(docCustomer);
                        if (persons.Count > 0)
                        {
                            foreach (Person item in persons)
                            {
                                // Each deletion uses the portal id of the person as returned by
                                // GetPersons. The report identifies the person by name, because it
                                // has no source id.
                                PersonResult removeResult = await DeletePerson(item.id);
                                if (!String.IsNullOrEmpty(removeResult.Response))
                                {
                                    xml.Root.Add(
                                        new XElement("error",
                                        new XElement("person_name", item.name),
                                        new XElement("message", "Nepodarilo sa vymazať osobu."),
                                        new XElement("error", removeResult.Response)));
                                }
                                else
                                {
                                    xml.Root.Add(
                                        new XElement("success",
                                        new XElement("customer", id.ToString()),
                                        new XElement("person_name", item.name),
                                        new XElement("message", "Osoba úspešne vymazaná.")));
                                }
                            }
                        }

                        // Invoices follow the same pattern as persons: they are listed by the
                        // mapped customer number and each one is deleted, and failures are logged
                        // without stopping the loop.
                        List<Invoice> invoices = await GetInvoices(docCustomer);
                        if (invoices.Count() > 0)
                        {
                            foreach (Invoice item in invoices)
                            {
                                // Same success rule as the other deletions: an empty Response is
                                // success, and any text is recorded inside the error element.
                                InvoiceResult removeResult = await DeleteInvoice(item.id);
                                if (!String.IsNullOrEmpty(removeResult.Response))
                                {
                                    xml.Root.Add(
                                        new XElement("error",
                                        new XElement("invoice_number", item.invoice_number),
                                        new XElement("message", "Nepodarilo sa vymazať faktúru."),
                                        new XElement("error", removeResult.Response)));
                                }
                                else
                                {
                                    xml.Root.Add(
                                        new XElement("success",
                                        new XElement("customer", id.ToString()),
                                        new XElement("invoice_number", item.invoice_number),
                                        new XElement("message", "Faktúra úspešne vymazaná.")));
                                }
                            }
                        }

                        // The customer record is deleted last, after the login, persons and
                        // invoices have been attempted. It is attempted even when some of those
                        // earlier deletions failed.
                        CustomerResult customer = await DeleteCustomer(docCustomer);
                        if (!String.IsNullOrEmpty(customer.Response))
                        {
                            // This error element has no customer child, so a reader can only tie
                            // it to a customer through the output file's name.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Nepodarilo sa vymazať zákazníka."),
                                new XElement("error", customer.Response)));
                        }
                        else
                        {
                            xml.Root.Add(
                                new XElement("success",
                                new XElement("customer", id.ToString()),
                                new XElement("message", "Zákazník úspešne vymazaný.")));
                        }
                     }
                    else
                    {
                        // Reached when GetCustNo returned 0 or less. The element holds the parsed
                        // source number, and nothing has been deleted.
                        xml.Root.Add(
                            new XElement("error",
                            new XElement("customer", id),
                            new XElement("message", "Nepodarilo sa získať číslo zákazníka z externého systému."),
                            new XElement("error", "Getting customer number error")));
                    }
                }
                catch (Exception e)
                {
                    // Catches anything thrown in the digit branch, including the int.Parse failure
                    // and exceptions from the helper calls. The exception message goes into the
                    // message text, and the category is "File error".
                    xml.Root.Add(
                        new XElement("error",
                        new XElement("message", "Chyba pri vymazávaní zákazníka: " + e.Message),
                        new XElement("error", "File error")));
                }
                finally
                {
                    // The digit branch appends ".xml.out", so "4711" produces "4711.xml.out",
                    // while the named files below get ".out" appended to their full name. Because
                    // this runs in finally, a report is written on every exit path of the try.
                    xml.Save(file + ".xml.out");
                }
                // Ends the call here, so a numeric name never reaches the XML loading and dispatch
                // below.
                return;
            }        

            // Each case catches its own exceptions, so this outer try mainly covers doc.Load and
            // any name that throws before a case runs.
            try
            {                
                // A missing file or malformed XML throws here and is reported by the outer catch
                // as "File error". In that case the report contains only that one error.
                doc.Load(file);
                // Exact, case-sensitive match on the whole name. An unknown name falls through
                // with no action, and an empty results file is still saved.
                switch (file)
                {
                    // Each invoice in the file is sent on its own, after its source customer
                    // number has been replaced with the mapped one.
                    case "invoices.xml":
                        try
                        {
                            // XmlSerializer needs the document's root and element names to match
                            // the InvoiceList mapping. A mismatch makes Deserialize throw an
                            // InvalidOperationException, which the catch of this case reports.
                            XmlSerializer serializer = new XmlSerializer(typeof(InvoiceList));
                            InvoiceList list = (InvoiceList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            // An empty Invoices list means no calls are made and no entries are
                            // written.
                            if (list.Invoices.Count > 0)
                            {
                                //upload invoices
                                for (int i = 0; i < list.Invoices.Count; i++)
                                {
                                    // The JSON round trip builds a new Invoice from the entry's
                                    // serialized properties. Overwriting its customer below
                                    // therefore leaves list.Invoices[i] unchanged.
                                    string json = JsonConvert.SerializeObject(list.Invoices[i]);
                                    Invoice invoice = JsonConvert.DeserializeObject<Invoice>(json);
                                    // The invoice's customer field holds the source customer
                                    // number. A result above 0 is the number the invoice is sent
                                    // with.
                                    int result = await GetCustNo(invoice.customer);
                                    if (result > 0)
                                    {
                                        // The source number is saved before the field is
                                        // overwritten, so the report can name the customer as the
                                        // input file knows it.
                                        int originalCustNo = invoice.customer;
                                        invoice.customer = result;
                                        // The object returned by SendInvoice decides success. An
                                        // id above 0 means the invoice was accepted, and its id,
                                        // invoice_number and pdf_file are written to the report.
                                        Invoice sent = await SendInvoice(invoice);
                                        if (sent.id > 0)
                                        {
                                            xml.Root.Add(
                                                new XElement("success",
                                                new XElement("id", sent.id),
                                                new XElement("customer", originalCustNo),
                                                new XElement("invoice_number", sent.invoice_number),
                                                new XElement("pdf_file", sent.pdf_file)));
                                        } else
                                        {
                                            // On failure the error text comes from the local
                                            // invoice's response field, and the customer is
                                            // reported by the saved source number.
                                            xml.Root.Add(
                                                new XElement("error",
                                                new XElement("customer", originalCustNo),
                                                new XElement("invoice_number", invoice.invoice_number),
                                                new XElement("message", "Nepodarilo sa zverejniť faktúru."),
                                                new XElement("error", invoice.response)));
                                        }                                        
                                    }
                                    else
                                    {
                                        // Here invoice.customer has not been overwritten yet,
                                        // because that happens only when the mapping succeeds, so
                                        // the element shows the source number.
                                        xml.Root.Add(
                                            new XElement("error",
                                            new XElement("customer", invoice.customer),
                                            new XElement("invoice_number", invoice.invoice_number),
                                            new XElement("message", "Nepodarilo sa získať číslo zákazníka z externého systemu."),
                                            new XElement("error", "Getting customer number error")));                                        
                                    }                                    
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception stops the remaining invoices in this file. Invoices
                            // sent before it are not undone, and one error element with the
                            // exception message is added.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Nepodarilo sa zverejniť faktúru: " + exc.Message),
                                new XElement("error", "Upload error")));
                        }
                        break;
                    // Each customer is created or updated, and after a successful upsert its
                    // persons are created, with a login for each governor.
                    case "customers.xml":
                        try
                        {
                            // Same XmlSerializer rule as above: the root and element names must
                            // fit the CustomerList mapping, otherwise the case's catch reports the
                            // failure.
                            XmlSerializer serializer = new XmlSerializer(typeof(CustomerList));
                            CustomerList list = (CustomerList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            if (list.Customers.Count > 0)
                            {
                                //create customers
                                for (int i = 0; i < list.Customers.Count; i++)
                                {
                                    // The round trip gives a separate Customer object, so setting
                                    // cus.id below does not change the list entry.
                                    string json = JsonConvert.SerializeObject(list.Customers[i]);
                                    Customer cus = JsonConvert.DeserializeObject<Customer>(json);
                                    // Upsert keyed on original_id: an existing portal customer is
                                    // updated, otherwise one is created. Either way
                                    // customerResult.Id > 0 marks success.
                                    int result = await GetCustNo(cus.original_id);
                                    // This placeholder is always replaced by one of the two calls
                                    // below, and only the Id and Response of the result are read.
                                    CustomerResult customerResult = new CustomerResult();
                                    if (result > 0)
                                    {
                                        // For an update, the mapped number is written into cus.id
                                        // before the object is passed on. Created customers keep
                                        // whatever id the file supplied.
                                        cus.id = result;
                                        customerResult = await UpdateCustomer(cus);
                                    } else
                                    {
                                        customerResult = await CreateCustomer(cus);
                                    }                                    
                                    if (customerResult.Id > 0)
                                    {
                                        // The report pairs the portal id with the source
                                        // original_id, so the two numbering schemes can be matched
                                        // afterwards.
                                        xml.Root.Add(
                                            new XElement("success",
                                            new XElement("customerid", customerResult.Id),
                                            new XElement("customer_originalid", cus.original_id)));
                                        // Persons are handled only after a successful upsert. They
                                        // are read from list.Customers[i], not from cus, so the
                                        // user and customer values set below change the
                                        // deserialized list entries. Existing portal persons are
                                        // not removed here, unlike persons.xml.
                                        if (list.Customers[i].persons != null &&
                                            list.Customers[i].persons.Persons.Count > 0)
                                        {
                                            foreach (Person item in list.Customers[i].persons.Persons)
                                            {
                                                // A governor gets a login named "statutar" plus the
                                                // customer's original_id, so original_id 812 gives
                                                // "statutar812". If CreateUser fails, item.user
                                                // keeps the value from the file and the person is
                                                // still created. No password reset is triggered on
                                                // this path.
                                                if (item.is_governor)
                                                {
                                                    item.username = "statutar" + cus.original_id;
                                                    UserResult newUser = await CreateUser(item);
                                                    if (newUser.Id > 0)
                                                    {
                                                        // The person is linked to the new login by its
                                                        // numeric id, stored as a string in the user field.
                                                        item.user = newUser.Id.ToString();
                                                        xml.Root.Add(
                                                            new XElement("success",
                                                            new XElement("userid", newUser.Id),
                                                            new XElement("person_originalid", item.original_id)));
                                                    }
                                                    else
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("error",
                                                            new XElement("person_originalid", item.original_id),
                                                            new XElement("message", "Nepodarilo sa vytvoriť použivateľa."),
                                                            new XElement("error", newUser.Response)));
                                                    }
                                                }
                                                else
                                                {
                                                    // Non-governors are stored with an empty user link,
                                                    // whatever the file contained.
                                                    item.user = "";
                                                }
                                                // The person is attached to the portal id from the
                                                // upsert, for both an updated and a newly created
                                                // customer.
                                                item.customer = customerResult.Id;
                                                // Success is judged by Id above 0. A failure is
                                                // logged with the person's original_id, and the loop
                                                // continues with the next person.
                                                PersonResult personResult = await CreatePerson(item);
                                                if (personResult.Id > 0)
                                                {
                                                    xml.Root.Add(
                                                        new XElement("success",
                                                        new XElement("personid", personResult.Id),
                                                        new XElement("person_originalid", item.original_id)));
                                                }
                                                else
                                                {
                                                    xml.Root.Add(
                                                        new XElement("error",
                                                        new XElement("person_originalid", item.original_id),
                                                        new XElement("message", "Nepodarilo sa vytvoriť osobu."),
                                                        new XElement("error", personResult.Response)));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {                                        
                                        // When the upsert fails, none of the customer's persons
                                        // are processed. The report names the customer by
                                        // original_id.
                                        xml.Root.Add(
                                            new XElement("error",
                                            new XElement("customer", cus.original_id),
                                            new XElement("message", "Nepodarilo sa vytvoriť zákazníka."),
                                            new XElement("error", customerResult.Response)));                                        
                                    }                                    
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception stops this customer and all the ones after it.
                            // Customers, logins and persons created earlier stay in place.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Nepodarilo sa vytvoriť zákazníka: " + exc.Message),
                                new XElement("error", "Upload error")));
                        }
                        break;

                    // For each distinct customer, every contract already on the portal is deleted
                    // and then the contracts from the file are sent. This replaces the customer's
                    // full contract set instead of merging with it.
                    case "contracts.xml":
                        try
                        {
                            // Same serializer rule as the other cases, using the ContractList
                            // mapping. contractsadd.xml below uses the same type.
                            XmlSerializer serializer = new XmlSerializer(typeof(ContractList));
                            ContractList list = (ContractList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            if (list.Contracts.Count > 0)
                            {
                                //upload contracts
                                List<int> ids = list.Contracts.Select(c => c.customer).Distinct().ToList();
                                foreach (var custnr in ids)
                                {
                                    int result = await GetCustNo(custnr);
                                    if (result > 0)
                                    {
                                        // All portal contracts of the mapped customer are fetched,
                                        // and each one is deleted before anything new is sent.
                                        List<Contract> contracts = await GetContracts(result);
                                        if (contracts.Count() > 0)
                                        {
                                            foreach (Contract contract in contracts)
                                            {
                                                // Each deletion is judged by an empty Response. The
                                                // first failure is logged and then turned into an
                                                // exception.
                                                ContractResult del = await DeleteContract(contract.id);
                                                if (!String.IsNullOrEmpty(del.Response))
                                                {
                                                    xml.Root.Add(
                                                        new XElement("error",
                                                        new XElement("contract_number", contract.contract_number),
                                                        new XElement("message", "Nepodarilo sa vymazať zmluvu."),
                                                        new XElement("error", del.Response)));

                                                    // The throw stops the whole file: the catch of this
                                                    // case adds an Upload error, and no later customer
                                                    // is handled. Contracts deleted before the failure
                                                    // are not restored.
                                                    throw new Exception("Nepodarilo sa vymazať zmluvu " + contract.contract_number + " pre zákazníka id: " + custnr);
                                                }
                                            }
                                        }

                                        // The filter compares against the source number. ToList
                                        // runs it before the loop below overwrites
                                        // contract.customer with the mapped value.
                                        List<Contract> customerContracts = list.Contracts.Where(c => c.customer == custnr).ToList();
                                        foreach (Contract contract in customerContracts)
                                        {
                                            // The list entries themselves are changed here, with
                                            // no JSON round trip, so the source number is kept
                                            // only in this local variable for the report.
                                            int originalCustNo = contract.customer;
                                            contract.customer = result;
                                            // An Id above 0 is success, and that Id becomes the
                                            // contract link for each of the contract's licences.
                                            ContractResult contractResult = await SendContract(contract);
                                            if (contractResult.Id > 0)
                                            {
                                                // Licences are sent only after their contract
                                                // succeeded. A failed licence is logged but does not
                                                // remove the contract. The contract's own success
                                                // element is added after the elements for its
                                                // licences.
                                                if (contract.licenses != null &&
                                                    contract.licenses.Licenses.Count > 0)
                                                {
                                                    foreach (License license in contract.licenses.Licenses)
                                                    {
                                                        // Each licence is stamped with the new contract id
                                                        // before it is sent. The field is set on the
                                                        // deserialized licence object itself.
                                                        license.contract = contractResult.Id;
                                                        LicenseResult licenseResult = await SendLicense(license);
                                                        if (licenseResult.Id > 0)
                                                        {                                                           
                                                            xml.Root.Add(
                                                                new XElement("success",
                                                                new XElement("license", licenseResult.Id),
                                                                new XElement("contract_number", contract.contract_number)));                                                            
                                                        }
                                                        else
                                                        {
                                                            xml.Root.Add(
                                                                new XElement("error",
                                                                new XElement("contract_number", contract.contract_number),
                                                                new XElement("message", "Nepodarilo sa vytvoriť licenciu."),
                                                                new XElement("error", licenseResult.Response)));
                                                        }
                                                    }
                                                }
                                                xml.Root.Add(
                                                    new XElement("success",
                                                    new XElement("id", contractResult.Id),
                                                    new XElement("customer", originalCustNo),
                                                    new XElement("contract_number", contract.contract_number)
                                                    ));
                                            }
                                            else
                                            {
                                                // When the contract is rejected, its licences are
                                                // not sent, and the portal's response text is kept
                                                // in the error element.
                                                xml.Root.Add(
                                                    new XElement("error",
                                                    new XElement("customer", originalCustNo),
                                                    new XElement("contract_number", contract.contract_number),
                                                    new XElement("message", "Nepodarilo sa zverejniť zmluvu."),
                                                    new XElement("error", contractResult.Response)
                                                ));
                                            }
                                        }
                                    } else
                                    {
                                        // Reached when GetCustNo returned 0 or less. Existing
                                        // contracts of that customer are not touched, and none of
                                        // its file contracts are sent.
                                        xml.Root.Add(
                                            new XElement("error",
                                            new XElement("customer", custnr),
                                            new XElement("message", "Nepodarilo sa získať číslo zákazníka z externého systemu."),
                                            new XElement("error", "Getting customer number error")));
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Reports the exception thrown after a failed deletion, as well as any
                            // other failure in this case.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Chyba pri zverejnovaní zmlúv: " + exc.Message),
                                new XElement("error", "Upload error")));
                        }
                        break;

                    // Each contract is handled on its own. Only portal contracts with the same
                    // contract_number are deleted before it is sent, so other contracts of the
                    // customer stay in place.
                    case "contractsadd.xml":
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(ContractList));
                            ContractList list = (ContractList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            if (list.Contracts.Count > 0)
                            {
                                //upload contracts
                                foreach (Contract item in list.Contracts)
                                {                                  
                                    // The mapping is looked up for every contract, even when
                                    // several contracts share a customer.
                                    int result = await GetCustNo(item.customer);
                                    if (result > 0)
                                    {
                                        // The lookup goes by contract number alone. Every contract
                                        // it returns is deleted, whichever customer it belongs to.
                                        List<Contract> contracts = await GetContract(item.contract_number);
                                        if (contracts.Count() > 0)
                                        {
                                            foreach (Contract contract in contracts)
                                            {
                                                ContractResult del = await DeleteContract(contract.id);
                                                if (!String.IsNullOrEmpty(del.Response))
                                                {
                                                    xml.Root.Add(
                                                        new XElement("error",
                                                        new XElement("contract_number", contract.contract_number),
                                                        new XElement("message", "Nepodarilo sa vymazať zmluvu."),
                                                        new XElement("error", del.Response)));

                                                    // This message uses the customer value of the portal
                                                    // record. As in contracts.xml, the throw ends the
                                                    // processing of the whole file.
                                                    throw new Exception("Nepodarilo sa vymazať zmluvu " + contract.contract_number + " pre zákazníka id: " + contract.customer);
                                                }
                                            }
                                        }

                                        // The source number is kept for the report, and the list
                                        // entry is then rewritten to the mapped number before
                                        // SendContract.
                                        int originalCustNo = item.customer;
                                        item.customer = result;
                                        // Success and the licence handling follow the same rules
                                        // as in contracts.xml: Id above 0, and licences are sent
                                        // only after their contract was accepted.
                                        ContractResult contractResult = await SendContract(item);
                                        if (contractResult.Id > 0)
                                        {
                                            if (item.licenses != null &&
                                                item.licenses.Licenses.Count > 0)
                                            {
                                                foreach (License license in item.licenses.Licenses)
                                                {
                                                    license.contract = contractResult.Id;
                                                    LicenseResult licenseResult = await SendLicense(license);
                                                    if (licenseResult.Id > 0)
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("success",
                                                            new XElement("license", licenseResult.Id),
                                                            new XElement("contract_number", item.contract_number)));
                                                    }
                                                    else
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("error",
                                                            new XElement("contract_number", item.contract_number),
                                                            new XElement("message", "Nepodarilo sa vytvoriť licenciu."),
                                                            new XElement("error", licenseResult.Response)));
                                                    }
                                                }
                                            }

                                            xml.Root.Add(
                                                new XElement("success",
                                                new XElement("id", contractResult.Id),
                                                new XElement("customer", originalCustNo),
                                                new XElement("contract_number", item.contract_number)
                                                ));
                                        }
                                        else
                                        {
                                            xml.Root.Add(
                                                new XElement("error",
                                                new XElement("customer", originalCustNo),
                                                new XElement("contract_number", item.contract_number),
                                                new XElement("message", "Nepodarilo sa zverejniť zmluvu."),
                                                new XElement("error", contractResult.Response)
                                            ));
                                        }
                                    } else
                                    {
                                        // item.customer still holds the source number here,
                                        // because it is overwritten only after a successful
                                        // mapping.
                                        xml.Root.Add(
                                            new XElement("error",
                                            new XElement("customer", item.customer),
                                            new XElement("contract_number", item.contract_number),
                                            new XElement("message", "Nepodarilo sa získať číslo zákazníka z externého systemu."),
                                            new XElement("error", "Getting customer number error")));
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Covers the deliberate throw after a failed deletion as well as
                            // deserialization and helper exceptions.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Chyba pri zverejnovaní dodatkov: " + exc.Message),
                                new XElement("error", "Upload error")));
                        }
                        break;

                    // Per customer, the current persons are replaced by those in the file, and a
                    // governor's login is reused, updated or created.
                    case "persons.xml":
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(PersonList));
                            PersonList list = (PersonList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            // No empty check is needed, because an empty Persons list gives no ids
                            // and therefore no calls. Grouping by customer makes the delete-all
                            // step run once per customer.
                            List<int> ids = list.Persons.Select(p => p.customer).Distinct().ToList();
                            foreach (var custnr in ids)
                            {
                                // All lookups for persons use the mapped number. The login name
                                // and the report use the source number.
                                int result = await GetCustNo(custnr);
                                if (result > 0)
                                {
                                    // delete all previous persons
                                    int user = 0;
                                    // The login is looked up before persons are deleted, because
                                    // the governor branch below needs its Id and Email. An Id of 0
                                    // is what sends governors to CreateUser.
                                    UserResult login = await GetUser("statutar" + custnr.ToString());
                                    user = login.Id;
                                    // Every existing person of the mapped customer is deleted, so
                                    // the file becomes the complete set of persons for that
                                    // customer.
                                    List<Person> persons = await GetPersons(result);
                                    if (persons.Count > 0)
                                    {
                                        foreach (Person item in persons)
                                        {
                                            // The first failed deletion is logged and then thrown.
                                            // That stops the whole file, not just this customer.
                                            PersonResult removeResult = await DeletePerson(item.id);
                                            if (!String.IsNullOrEmpty(removeResult.Response))
                                            {
                                                xml.Root.Add(
                                                    new XElement("error",
                                                    new XElement("person_name", item.name),
                                                    new XElement("message", "Nepodarilo sa vymazať osobu."),
                                                    new XElement("error", removeResult.Response)));

                                                throw new Exception("Nepodarilo sa vymazať osobu " + item.name + " pre zákazníka id: " + custnr);
                                            }
                                        }
                                    }

                                    //upload persons
                                    List<Person> customerPersons = list.Persons.Where(p => p.customer == custnr).ToList();
                                    foreach (Person item in customerPersons)
                                    {
                                        // The source number is kept because the login name built
                                        // below needs it after item.customer has been overwritten.
                                        int originalCustNr = item.customer;
                                        item.customer = result;
                                        if (item.is_governor)
                                        {
                                            // The login found by GetUser is reused, whether or not
                                            // the customer had persons on the portal. Without one
                                            // a new login is created.
                                            if (user > 0) //editing
                                            {
                                                if (!String.IsNullOrEmpty(item.user) && item.user.Contains("@"))
                                                {
                                                    if (login.Email.ToLower() != item.user.ToLower())
                                                    {
                                                        login.Email = item.user;
                                                        // The object from GetUser is sent back with only
                                                        // Email changed. An Id above 0 in the result means
                                                        // the update succeeded.
                                                        UserResult updatedUser = await UpdateUser(login);
                                                        if (updatedUser.Id > 0)
                                                        {
                                                            xml.Root.Add(
                                                                new XElement("success",
                                                                new XElement("customer", custnr),
                                                                new XElement("user", user),
                                                                new XElement("email", item.user)));

                                                            // A password reset follows each successful email
                                                            // change. Only the exact Response "success" counts
                                                            // as done, and any other text is logged.
                                                            UserResult reset = await ResetPassword(updatedUser.Id);
                                                            if (reset.Response == "success")
                                                            {
                                                                xml.Root.Add(
                                                                    new XElement("success",
                                                                    new XElement("customer", custnr),
                                                                    new XElement("user", "statutar" + custnr.ToString())));
                                                            }
                                                            else
                                                            {
                                                                xml.Root.Add(
                                                                    new XElement("error",
                                                                    new XElement("customer", custnr),
                                                                    new XElement("message", "Nepodarilo sa resetovať heslo pre štatutára."),
                                                                    new XElement("error", reset.Response)));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            xml.Root.Add(
                                                                new XElement("error",
                                                                new XElement("customer", custnr),
                                                                new XElement("message", "Nepodarilo sa aktualizovať email pre uživateľa."),
                                                                new XElement("error", updatedUser.Response)));
                                                        }
                                                    }
                                                }
                                                // The person is linked to the existing login by its
                                                // id, whatever happened with the email. This
                                                // replaces the address that item.user held until
                                                // now.
                                                item.user = user.ToString();
                                            }
                                            else
                                            { 
                                                // A new login is named from the source number, so
                                                // source customer 4711 gives "statutar4711".
                                                item.username = "statutar" + originalCustNr.ToString();
                                                // On success, the new login id becomes the person's
                                                // user link and a password reset is requested. On
                                                // failure, item.user keeps the value from the file.
                                                UserResult newUser = await CreateUser(item);
                                                if (newUser.Id > 0)
                                                {
                                                    item.user = newUser.Id.ToString();
                                                    xml.Root.Add(
                                                        new XElement("success",
                                                        new XElement("userid", newUser.Id),
                                                        new XElement("person_originalid", item.original_id)));

                                                    // Same reset rule as for an existing login: only the
                                                    // exact Response "success" is reported as success.
                                                    UserResult reset = await ResetPassword(newUser.Id);
                                                    if (reset.Response == "success")
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("success",
                                                            new XElement("customer", custnr),
                                                            new XElement("user", item.username)));
                                                    }
                                                    else
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("error",
                                                            new XElement("customer", custnr),
                                                            new XElement("message", "Nepodarilo sa resetovať heslo pre štatutára."),
                                                            new XElement("error", reset.Response)));
                                                    }
                                                }
                                                else
                                                {
                                                    xml.Root.Add(
                                                        new XElement("error",
                                                        new XElement("person_originalid", item.original_id),
                                                        new XElement("message", "Nepodarilo sa vytvoriť použivateľa."),
                                                        new XElement("error", newUser.Response)));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-governors get an empty user link, so an email in
                                            // the file is not stored for them.
                                            item.user = "";
                                        }
                                        
                                        // The person is created even when the login or email step
                                        // before it failed. Success is judged by an Id above 0.
                                        PersonResult personResult = await CreatePerson(item);
                                        if (personResult.Id > 0)
                                        {
                                            xml.Root.Add(
                                                new XElement("success",
                                                new XElement("personid", personResult.Id),
                                                new XElement("person_originalid", item.original_id)));  
                                        }
                                        else
                                        {
                                            xml.Root.Add(
                                                new XElement("error",
                                                new XElement("person_originalid", item.original_id),
                                                new XElement("message", "Nepodarilo sa vytvoriť osobu."),
                                                new XElement("error", personResult.Response)));
                                        }
                                    }
                                } else
                                {
                                    // When the customer mapping fails, none of that customer's
                                    // persons are deleted or created.
                                    xml.Root.Add(
                                        new XElement("error",
                                        new XElement("customer", custnr),
                                        new XElement("message", "Nepodarilo sa získať číslo zákazníka z externeho systemu."),
                                        new XElement("error", "Getting customer number error")));
                                }
                            }                           
                        }                        
                        catch (Exception exc)
                        {
                            // Any exception, including the deliberate one after a failed deletion,
                            // stops the remaining customers of this file.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Nepodarilo sa vytvoriť osoby: " + exc.Message),
                                new XElement("error", "Upload error")));
                        }
                        break;

                    // Updates existing logins only. It can change the email and trigger a password
                    // reset, and it never creates a login.
                    case "users.xml":
                        try
                        {
                            // Same serializer rule, using the UserList mapping. Here item.id is
                            // the source customer number that the login name is built from.
                            XmlSerializer serializer = new XmlSerializer(typeof(UserList));
                            UserList list = (UserList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            if (list.Users.Count > 0)
                            {
                                foreach (User item in list.Users)
                                {
                                    // Builds the same login name as the other cases, so id 4711
                                    // gives "statutar4711".
                                    string username = "statutar" + item.id.ToString().Trim();
                                    UserResult userResult = new UserResult();

                                        // An Id above 0 means the login exists. Otherwise the else
                                        // branch further down reports "User not found error".
                                        UserResult result = await GetUser(username);
                                        if (result.Id > 0)
                                        {
                                            // With an email, the login is updated first and the
                                            // password is reset only if that update succeeds.
                                            // Without an email, only the reset runs.
                                            if (!String.IsNullOrEmpty(item.email))
                                            {
                                                result.Email = item.email;
                                                // The fetched object is sent back with only Email
                                                // changed. A result with Id above 0 counts as a
                                                // successful update.
                                                UserResult updatedUser = await UpdateUser(result);
                                                if (updatedUser.Id > 0)
                                                {
                                                    xml.Root.Add(
                                                        new XElement("success",
                                                        new XElement("customer", item.id),
                                                        new XElement("user", username),
                                                        new XElement("email", item.email)));

                                                    // The reset is requested for the id returned by the
                                                    // update. Only the exact Response "success" counts
                                                    // as success.
                                                    userResult = await ResetPassword(updatedUser.Id);
                                                    if (userResult.Response == "success")
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("success",
                                                            new XElement("customer", item.id),
                                                            new XElement("user", username)));
                                                    }
                                                    else
                                                    {
                                                        xml.Root.Add(
                                                            new XElement("error",
                                                            new XElement("customer", item.id),
                                                            new XElement("message", "Nepodarilo sa resetovať heslo pre štatutára."),
                                                            new XElement("error", userResult.Response)));
                                                    }
                                                }
                                                else
                                                {
                                                    // When the update fails, no reset is attempted for
                                                    // this user.
                                                    xml.Root.Add(
                                                        new XElement("error",
                                                        new XElement("customer", item.id),
                                                        new XElement("message", "Nepodarilo sa aktualizovať email pre uživateľa."),
                                                        new XElement("error", updatedUser.Response)));
                                                }
                                            }
                                            else
                                            {
                                                // With no email in the file, only a reset is
                                                // triggered for the existing login.
                                                userResult = await ResetPassword(result.Id);
                                                if (userResult.Response == "success")
                                                {
                                                    xml.Root.Add(
                                                        new XElement("success",
                                                        new XElement("customer", item.id),
                                                        new XElement("user", username)));
                                                }
                                                else
                                                {
                                                    xml.Root.Add(
                                                        new XElement("error",
                                                        new XElement("customer", item.id),
                                                        new XElement("message", "Nepodarilo sa resetovať heslo pre štatutára."),
                                                        new XElement("error", userResult.Response)));
                                                }
                                            }
                                        }
                                    else
                                    {
                                        // Reached when GetUser returned Id 0 or less. No login is
                                        // created.
                                        xml.Root.Add(
                                            new XElement("error",
                                            new XElement("customer", item.id),
                                            new XElement("message", "Nepodarilo sa najst uživateľa."),
                                            new XElement("error", "User not found error")));
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception stops the remaining users. Updates and resets done
                            // earlier stay in place.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Chyba pri aktualizácii uživateľa: " + exc.Message),
                                new XElement("error", "User error")));
                        }
                        break;

                    // Each event is created. When the portal answers that the original_id already
                    // exists, the existing event is looked up and updated instead.
                    case "events.xml":
                        try
                        {
                            // Same serializer rule, using the EventList mapping.
                            XmlSerializer serializer = new XmlSerializer(typeof(EventList));
                            EventList list = (EventList)serializer.Deserialize(new StringReader(doc.InnerXml));
                            if (list.Events.Count > 0)
                            {                         
                                foreach (Event item in list.Events)
                                {
                                    // Unlike the other cases, success is judged by an empty
                                    // Response and not by an Id above 0.
                                    EventResult eventResult = await SendEvent(item);
                                    if (String.IsNullOrEmpty(eventResult.Response))
                                    {
                                        xml.Root.Add(
                                            new XElement("success",
                                            new XElement("eventid", eventResult.Id),
                                            new XElement("event_originalid", item.original_id)));
                                    } else if (eventResult.Response == "{\"original_id\":[\"udalosť s týmto originálne ID už existuje.\"]}")
                                    {
                                        // Reached only when the Response equals the
                                        // duplicate-original_id message character for character,
                                        // so any other wording counts as a plain failure. The
                                        // existing event is fetched by original_id, and its id is
                                        // copied onto the item before UpdateEvent.
                                        Event existingEvent = await GetEvent(item.original_id);
                                        if (existingEvent != null)
                                        {
                                            item.id = existingEvent.id;
                                            // The update result replaces the create result. An
                                            // empty Response again counts as success.
                                            eventResult = await UpdateEvent(item);
                                            if (String.IsNullOrEmpty(eventResult.Response))
                                            {
                                                xml.Root.Add(
                                                    new XElement("success",
                                                    new XElement("eventid", eventResult.Id),
                                                    new XElement("event_originalid", item.original_id)));
                                            }
                                            else
                                            {
                                                xml.Root.Add(
                                                    new XElement("error",
                                                    new XElement("event_originalid", item.original_id),
                                                    new XElement("message", "Nepodarilo sa aktualizovať školenie."),
                                                    new XElement("error", eventResult.Response)));
                                            }
                                        }
                                        else
                                        {
                                            // GetEvent returned null, so eventResult still holds
                                            // the response from the create attempt, and that text
                                            // is logged.
                                            xml.Root.Add(
                                                new XElement("error",
                                                new XElement("event_originalid", item.original_id),
                                                new XElement("message", "Nepodarilo sa aktualizovať školenie."),
                                                new XElement("error", eventResult.Response)));
                                        }
                                    }
                                    else
                                    {
                                        // Every other non-empty Response from SendEvent ends up
                                        // here without a retry.
                                        xml.Root.Add(
                                            new XElement("error",
                                            new XElement("event_originalid", item.original_id),
                                            new XElement("message", "Nepodarilo sa vytvoriť školenie."),
                                            new XElement("error", eventResult.Response)));
                                    }                                    
                                }                                
                            }
                        }
                        catch (Exception exc)
                        {
                            // An exception stops the remaining events. Events created or updated
                            // earlier stay in place.
                            xml.Root.Add(
                                new XElement("error",
                                new XElement("message", "Chyba pri zverejňovaní školenia: " + exc.Message),
                                new XElement("error", "Event error")));
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Reached mostly through doc.Load, because the cases catch their own exceptions.
                // Only this one error element is added.
                xml.Root.Add(
                    new XElement("error",
                    new XElement("message", "Nepodarilo sa načítať súbor: " + e.Message),
                    new XElement("error", "File error")));
            }
            finally
            {
                // Named files get ".out" appended, so "invoices.xml" gives "invoices.xml.out". The
                // finally block saves the report on every exit path of the try.
                xml.Save(file + ".out");
            }
        }
    }
}
