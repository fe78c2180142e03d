using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Xunit;

namespace Tests;

/// <summary>
/// Starts the portal stand-in (stubs/Portal) on a free loopback port and points Zverejnovanie's
/// config at it; each publishing run then gets a fresh folder of its own.
/// </summary>
public sealed class Portal : IDisposable
{
    readonly Process process;
    readonly HttpClient http;

    public Portal()
    {
        int port = Run.FreePort();
        process = Run.Start(AppContext.BaseDirectory, "dotnet", Path.Combine(AppContext.BaseDirectory, "Portal.dll"),
            "--urls", $"http://127.0.0.1:{port}", "--username", "tester", "--password", "secret");
        Run.WaitForPort(port);
        string url = $"http://127.0.0.1:{port}/api/";
        Run.WriteConfig("Zverejnovanie", ("url", url), ("username", "tester"), ("password", "secret"));
        http = new HttpClient { BaseAddress = new Uri(url) };
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("tester:secret")));
    }

    /// <summary>
    /// Writes the files into a fresh folder, each a minute newer than the one before, the last
    /// a minute old, and returns the folder.
    /// </summary>
    public static string Folder(params (string name, string text)[] files)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        for (int i = 0; i < files.Length; i++)
        {
            string path = Path.Combine(folder, files[i].name);
            File.WriteAllText(path, files[i].text);
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(i - files.Length));
        }
        return folder;
    }

    /// <summary>
    /// Runs Zverejnovanie in a fresh folder holding the files and returns the folder.
    /// </summary>
    public string Publish(params (string name, string text)[] files)
    {
        string folder = Folder(files);
        Run.Dotnet("Zverejnovanie", folder);
        return folder;
    }

    /// <summary>
    /// The entries of a result file, as "success" or "error" with their fields.
    /// </summary>
    public static List<XElement> Out(string folder, string name) =>
        XDocument.Load(Path.Combine(folder, name)).Root!.Elements().ToList();

    /// <summary>
    /// What the stand-in holds for a list query such as "users/?username=x".
    /// </summary>
    public JsonArray Get(string query) =>
        JsonNode.Parse(http.GetStringAsync(query).Result)!["results"]!.AsArray();

    public int CustomerId(int originalId) => (int)Assert.Single(Get($"customers/?original_id={originalId}"))!["id"]!;

    public void Dispose()
    {
        process.Kill(true);
        http.Dispose();
    }
}

[CollectionDefinition("Portal")]
public class PortalCollection : ICollectionFixture<Portal>
{
}

/// <summary>
/// The ERP's export files, as the tests write them.
/// </summary>
static class Export
{
    public static string Customers(int originalId, string name, params string[] persons) =>
        $"<customers><customer><original_id>{originalId}</original_id><name>{name}</name><city>Žilina</city>" +
        "<is_electronic_billing_allowed>true</is_electronic_billing_allowed><is_gdpr_signed>true</is_gdpr_signed>" +
        "<organization_id>00312345</organization_id><cadastral_territory_code>812345</cadastral_territory_code>" +
        "<municipality_code>512345</municipality_code><county_code>511</county_code><number_of_inhabitants>1200</number_of_inhabitants>" +
        $"<persons>{string.Concat(persons)}</persons></customer></customers>";

    /// <summary>
    /// A person; a governor's user is its e-mail.
    /// </summary>
    public static string Person(int originalId, string name, string? governorEmail = null, int customer = 0) =>
        $"<person><original_id>{originalId}</original_id><customer>{customer}</customer><name>{name}</name>" +
        $"<is_governor>{(governorEmail != null ? "true" : "false")}</is_governor><user>{governorEmail}</user></person>";

    public static string Persons(params string[] persons) => $"<persons>{string.Concat(persons)}</persons>";

    public static string Invoices(int customer, string number, string pdf, params string[] more) =>
        $"<invoices>{Invoice(customer, number, pdf)}{string.Concat(more)}</invoices>";

    public static string Invoice(int customer, string number, string pdf) =>
        $"<invoice><invoice_number>{number}</invoice_number><subject>Licencia</subject><customer>{customer}</customer>" +
        $"<issue_date>2026-12-01</issue_date><due_date>2026-12-15</due_date><price>120.00</price><pdf_file>{pdf}</pdf_file></invoice>";

    public static string Contracts(params string[] contracts) => $"<contracts>{string.Concat(contracts)}</contracts>";

    /// <summary>
    /// A contract with a licence for each functional area.
    /// </summary>
    public static string Contract(int customer, string number, decimal price, params string[] areas) =>
        $"<contract><customer>{customer}</customer><sequence_number>1</sequence_number><state>A</state><date>2026-01-01</date>" +
        $"<contract_number>{number}</contract_number><price>{price}</price><system_support_price>0</system_support_price>" +
        $"<contract_type>Z</contract_type><periodicity>12</periodicity>" +
        $"<licenses>{string.Concat(areas.Select(a => $"<license><functional_area>{a}</functional_area></license>"))}</licenses></contract>";

    public static string Events(int originalId, string name) =>
        $"<events><event><original_id>{originalId}</original_id><name>{name}</name><description>Popis</description>" +
        "<time>2026-12-20T09:00:00+01:00</time><duration>04:00:00</duration><price_per_person>50.00</price_per_person>" +
        "<location>Žilina</location><max_participant_count>20</max_participant_count><registered_participant_count>0</registered_participant_count>" +
        "<is_registration_open>true</is_registration_open><attachment_label></attachment_label><is_rating_open>false</is_rating_open></event></events>";
}
