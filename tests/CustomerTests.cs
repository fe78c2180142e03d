using System.Xml.Linq;
using Xunit;
using static Tests.Export;

namespace Tests;

/// <summary>
/// customers.xml, persons.xml, users.xml and a customer's deletion, published to the stand-in.
/// </summary>
[Collection("Portal")]
public class CustomerTests(Portal portal)
{
    /// <summary>
    /// A missing field throws a NullReferenceException here instead of failing with an assertion
    /// message.
    /// </summary>
    static string Entry(XElement entry, string field) => entry.Element(field)!.Value;

    [Fact]
    public void Customers_create_the_customer_its_login_and_persons_then_a_second_run_updates_it()
    {
        // Only the first person has an email; that person becomes the login "statutar" plus the
        // customer number.
        string folder = portal.Publish(("customers.xml", Customers(100, "Obec Prvá", Person(1, "Ján Starosta", "jan@prva.example"), Person(2, "Eva Účtovníčka"))));

        int id = portal.CustomerId(100);
        var login = Assert.Single(portal.Get("users/?username=statutar100"))!;
        Assert.Equal("jan@prva.example", (string)login["email"]!);
        var persons = portal.Get($"persons/?customer={id}");
        Assert.Equal(["Ján Starosta", "Eva Účtovníčka"], persons.Select(p => (string)p!["name"]!));
        // The first person is linked to the customer's login.
        Assert.Equal(login["id"]!.ToString(), persons[0]!["user"]!.ToString());
        var results = Portal.Out(folder, "customers.xml.out");
        Assert.All(results, e => Assert.Equal("success", e.Name.LocalName));
        // The out file lists the customer id first, then the login's id, then one person id per
        // person in file order.
        Assert.Equal(id.ToString(), Entry(results[0], "customerid"));
        Assert.Equal(login["id"]!.ToString(), Entry(results[1], "userid"));
        Assert.Equal(persons.Select(p => p!["id"]!.ToString()), results.Where(e => e.Element("personid") != null).Select(e => Entry(e, "personid")));

        // An organization id need not be a number.
        folder = portal.Publish(("customers.xml", Customers(100, "Obec Premenovaná").Replace("00312345", "SK00312345")));

        // The Replace above only changes something while the Customers helper writes "00312345". A
        // second run keeps the same portal id and updates the name.
        Assert.Equal(id, portal.CustomerId(100));
        Assert.Equal("Obec Premenovaná", (string)portal.Get("customers/?original_id=100")[0]!["name"]!);
        // An update reports a single entry, with the existing customer id.
        Assert.Equal(id.ToString(), Entry(Assert.Single(Portal.Out(folder, "customers.xml.out")), "customerid"));
    }

    [Fact]
    public void Persons_replace_the_customers_persons_and_edit_the_governors_login()
    {
        portal.Publish(("customers.xml", Customers(200, "Obec Druhá", Person(1, "Starý Starosta", "stary@druha.example"), Person(2, "Stará Účtovníčka"))));
        int id = portal.CustomerId(200);

        // Customer 299 was never published, so the third person is expected to fail while the
        // other two replace the old persons.
        string folder = portal.Publish(("persons.xml", Persons(
            Person(3, "Nový Starosta", "novy@druha.example", 200), Person(4, "Nová Účtovníčka", customer: 200), Person(5, "Nikto", customer: 299))));

        var login = Assert.Single(portal.Get("users/?username=statutar200"))!;
        Assert.Equal("novy@druha.example", (string)login["email"]!);
        // Changing the governor's email resets the login's password exactly once.
        Assert.Equal(1, (int)login["password_resets"]!);
        var persons = portal.Get($"persons/?customer={id}");
        Assert.Equal(["Nový Starosta", "Nová Účtovníčka"], persons.Select(p => (string)p!["name"]!));
        Assert.Equal(login["id"]!.ToString(), persons[0]!["user"]!.ToString());
        var results = Portal.Out(folder, "persons.xml.out");
        // The first entry reports the login's new email and the last one the unknown customer.
        Assert.Equal(["success", "success", "success", "success", "error"], results.Select(e => e.Name.LocalName));
        Assert.Equal("novy@druha.example", Entry(results[0], "email"));
        Assert.Equal("299", Entry(results[4], "customer"));
        Assert.Equal("Getting customer number error", Entry(results[4], "error"));
    }

    [Fact]
    public void Users_update_the_logins_email_and_reset_its_password_or_report_a_missing_login()
    {
        portal.Publish(("customers.xml", Customers(300, "Obec Tretia", Person(1, "Starosta", "stary@tretia.example"))));

        // A user's id is the customer number; customer 301 has no login.
        string folder = portal.Publish(("users.xml",
            "<users><user><id>300</id><email>novy@tretia.example</email></user><user><id>301</id><email>x@tretia.example</email></user></users>"));

        var login = Assert.Single(portal.Get("users/?username=statutar300"))!;
        Assert.Equal("novy@tretia.example", (string)login["email"]!);
        Assert.Equal(1, (int)login["password_resets"]!);
        var results = Portal.Out(folder, "users.xml.out");
        Assert.Equal(["success", "success", "error"], results.Select(e => e.Name.LocalName));
        Assert.Equal("301", Entry(results[2], "customer"));
        Assert.Equal("User not found error", Entry(results[2], "error"));
    }

    [Fact]
    public void A_customer_number_file_deletes_the_login_persons_invoices_and_customer()
    {
        portal.Publish(
            ("customers.xml", Customers(400, "Obec Štvrtá", Person(1, "Starosta", "starosta@stvrta.example"), Person(2, "Účtovníčka"))),
            ("fa400.pdf", "%PDF-1.4"),
            ("invoices.xml", Invoices(400, "2600400", "fa400.pdf")));
        int id = portal.CustomerId(400);
        Assert.Single(portal.Get($"invoices/?customer={id}"));

        // An empty file named only by a customer number deletes that customer.
        string folder = portal.Publish(("400", ""));

        // The portal id was read before deletion, since the customer lookup by number finds
        // nothing afterwards.
        Assert.Empty(portal.Get("customers/?original_id=400"));
        Assert.Empty(portal.Get("users/?username=statutar400"));
        Assert.Empty(portal.Get($"persons/?customer={id}"));
        Assert.Empty(portal.Get($"invoices/?customer={id}"));
        var results = Portal.Out(folder, "400.xml.out");
        // Deletion is reported login first, then persons in order, then invoices, and the customer
        // last.
        Assert.Equal(["statutar400", "Starosta", "Účtovníčka", "2600400", "400"],
            results.Select(e => (e.Element("user") ?? e.Element("person_name") ?? e.Element("invoice_number") ?? e.Element("customer"))!.Value));
        Assert.All(results, e => Assert.Equal("success", e.Name.LocalName));
    }
}
