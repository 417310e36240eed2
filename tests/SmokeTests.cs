namespace LightLDAP.Tests
{
  using System.Web.Security;
  using Xunit;

  public class SmokeTests
  {
    [Fact]
    public void Smoke()
    {
      var p = Directory.Provider();
      Assert.True(p.ValidateUser("alice@corp.test", "Passw0rd!"));
      var u = p.GetUser("alice@corp.test", false);
      Assert.Equal("alice@corp.test", u.Email);
      int total;
      var all = p.GetAllUsers(0, 10, out total);
      Assert.True(total > 3, total.ToString());
    }
  }
}
