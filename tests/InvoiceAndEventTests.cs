using Xunit;
using static Tests.Export;

namespace Tests;

/// <summary>
/// invoices.xml and events.xml, published to the stand-in, and the start's choice of files.
/// </summary>
[Collection("Portal")]
public class InvoiceAndEventTests(Portal portal)
{
    [Fact]
    public void Invoices_go_with_their_pdf_under_the_portals_customer_id()
    {
        portal.Publish(("customers.xml", Customers(700, "Obec Siedma")));
        int id = portal.CustomerId(700);

        // The second invoice reuses the same pdf but names customer 799, which does not exist, so
        // only it fails.
        string folder = portal.Publish(("fa700.pdf", "%PDF-1.4"), ("invoices.xml", Invoices(700, "2600700", "fa700.pdf", Invoice(799, "2600799", "fa700.pdf"))));

        var invoice = Assert.Single(portal.Get($"invoices/?customer={id}"))!;
        Assert.Equal("2600700", (string)invoice["invoice_number"]!);
        Assert.Equal("fa700.pdf", (string)invoice["pdf_file"]!);
        var results = Portal.Out(folder, "invoices.xml.out");
        Assert.Equal(["success", "error"], results.Select(e => e.Name.LocalName));
        Assert.Equal(invoice["id"]!.ToString(), results[0].Element("id")!.Value);
        Assert.Equal("700", results[0].Element("customer")!.Value);
        Assert.Equal("Getting customer number error", results[1].Element("error")!.Value);
    }

    [Fact]
    public void Events_are_created_and_on_the_duplicate_answer_updated()
    {
        string folder = portal.Publish(("events.xml", Events(77, "Školenie")));
        int id = (int)Assert.Single(portal.Get("events/?original_id=77"))!["id"]!;
        // The out file returns the portal's event id under "eventid".
        Assert.Equal(id.ToString(), Assert.Single(Portal.Out(folder, "events.xml.out")).Element("eventid")!.Value);

        folder = portal.Publish(("events.xml", Events(77, "Školenie zmenené")));

        // Publishing the same original id again updates the one event instead of adding a second.
        var ev = Assert.Single(portal.Get("events/?original_id=77"))!;
        Assert.Equal("Školenie zmenené", (string)ev["name"]!);
        Assert.Equal(id.ToString(), Assert.Single(Portal.Out(folder, "events.xml.out")).Element("eventid")!.Value);
    }

    [Fact]
    public void The_start_publishes_fresh_xml_and_number_files_oldest_first_and_reports_a_malformed_one()
    {
        // Files are written in this order, so their write times rise in it.
        string folder = Portal.Folder(
            ("customers.xml", Customers(800, "Obec Ôsma")),
            ("fa800.pdf", "%PDF-1.4"),
            ("invoices.xml", Invoices(800, "2600800", "fa800.pdf")),
            ("800", ""),
            ("notes.txt", "800"),
            ("users.xml", "<users><user>"));
        File.WriteAllText(Path.Combine(folder, "contracts.xml"), Contracts(Contract(800, "Z 800", 100m)));
        // Backdated by two days, contracts.xml counts as stale; the start is expected to skip it
        // and write no out file.
        File.SetLastWriteTime(Path.Combine(folder, "contracts.xml"), DateTime.Now.AddDays(-2));

        Run.Dotnet("Zverejnovanie", folder);

        Assert.Equal("success", Assert.Single(Portal.Out(folder, "invoices.xml.out")).Name.LocalName);
        var deleted = Portal.Out(folder, "800.xml.out");
        // The deletion still finds the invoice, which shows invoices.xml was published before the
        // file "800".
        Assert.Equal("2600800", deleted[^2].Element("invoice_number")!.Value);
        Assert.Equal("success", deleted[^1].Name.LocalName);
        Assert.Empty(portal.Get("customers/?original_id=800"));
        // The unclosed users.xml is reported as a file error rather than stopping the run.
        Assert.Equal("File error", Assert.Single(Portal.Out(folder, "users.xml.out")).Element("error")!.Value);
        Assert.False(File.Exists(Path.Combine(folder, "contracts.xml.out")));
        // A file that is neither xml nor named by a number is ignored, whatever its content.
        Assert.False(File.Exists(Path.Combine(folder, "notes.txt.out")));
    }
}
