using Xunit;
using static Tests.Export;

namespace Tests;

/// <summary>
/// contracts.xml and contractsadd.xml, published to the stand-in.
/// </summary>
[Collection("Portal")]
public class ContractTests(Portal portal)
{
    [Fact]
    public void Contracts_replace_the_customers_contracts_with_their_licences()
    {
        // Customer 500 starts with two contracts, so the later replacement has something to
        // remove.
        portal.Publish(
            ("customers.xml", Customers(500, "Obec Piata")),
            ("contracts.xml", Contracts(Contract(500, "Z 500", 100m, "31"), Contract(500, "Z 500 D1", 60m))));
        int id = portal.CustomerId(500);
        Assert.Equal(2, portal.Get($"contracts/?customer={id}").Count);

        // Customer 599 is never published, so its contract is expected to come back as an error
        // rather than be stored.
        string folder = portal.Publish(("contracts.xml", Contracts(Contract(500, "Z 500 D2", 160m, "31", "3114"), Contract(599, "Z 599", 60m))));

        // Both earlier contracts of customer 500 are gone; only the one from the second file
        // remains.
        var contract = Assert.Single(portal.Get($"contracts/?customer={id}"))!;
        Assert.Equal("Z 500 D2", (string)contract["contract_number"]!);
        // Each functional area listed after the price becomes one licence, in the given order.
        Assert.Equal(["31", "3114"], portal.Get($"licenses/?contract={contract["id"]}").Select(l => (string)l!["functional_area"]!));
        var results = Portal.Out(folder, "contracts.xml.out");
        // Three successes for one stored contract; the third carries the new contract's id and the
        // customer number.
        Assert.Equal(["success", "success", "success", "error"], results.Select(e => e.Name.LocalName));
        Assert.Equal(contract["id"]!.ToString(), results[2].Element("id")!.Value);
        Assert.Equal("500", results[2].Element("customer")!.Value);
        Assert.Equal("599", results[3].Element("customer")!.Value);
        Assert.Equal("Getting customer number error", results[3].Element("error")!.Value);
    }

    [Fact]
    public void Contract_addenda_replace_only_the_contract_with_the_same_number()
    {
        portal.Publish(
            ("customers.xml", Customers(600, "Obec Šiesta")),
            ("contracts.xml", Contracts(Contract(600, "Z 600", 100m), Contract(600, "Z 600 D1", 60m))));
        int id = portal.CustomerId(600);
        // Held to prove that the contract not named in the addendum keeps its row and id.
        int kept = (int)portal.Get("contracts/?contract_number=Z 600")[0]!["id"]!;

        string folder = portal.Publish(("contractsadd.xml", Contracts(Contract(600, "Z 600 D1", 160m, "31"))));

        var contracts = portal.Get($"contracts/?customer={id}");
        // Only "Z 600 D1" is replaced, and the expected order puts the kept contract first.
        Assert.Equal(["Z 600", "Z 600 D1"], contracts.Select(c => (string)c!["contract_number"]!));
        Assert.Equal(kept, (int)contracts[0]!["id"]!);
        Assert.Equal(160m, (decimal)contracts[1]!["price"]!);
        Assert.Single(portal.Get($"licenses/?contract={contracts[1]!["id"]}"));
        Assert.Equal(["success", "success"], Portal.Out(folder, "contractsadd.xml.out").Select(e => e.Name.LocalName));
    }
}
