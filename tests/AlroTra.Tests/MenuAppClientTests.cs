using System;
using System.Linq;
using System.Net;
using Clients.MenuApp.Enums;
using Clients.MenuApp.Models;
using Xunit;

namespace AlroTra.Tests
{
    public sealed class MenuAppClientTests : IDisposable
    {
        private readonly MenuAppServerFixture _fixture = new MenuAppServerFixture();

        public void Dispose() => _fixture.Dispose();

        /// <summary>
        /// Both lines are the same on every call: 2 × 10 plus 1 × 3 gives the subtotal of 23 that
        /// the discount and confirm tests expect.
        /// </summary>
        private static Ticket Ticket() => new Ticket
        {
            Id = Guid.NewGuid().ToString(),
            OrderType = OrderType.Delivery,
            Items = new[]
            {
                new OrderItem { Name = "Margherita", Quantity = 2, PriceLevel = new PriceLevel { Id = "m", Price = 10m } },
                new OrderItem { Name = "Lemonade", Quantity = 1, PriceLevel = new PriceLevel { Id = "l", Price = 3m } }
            }
        };

        private static Discount[] Coupon(string code) => new[] { new Discount { RedemptionCode = code } };

        [Fact]
        public void GetAuthToken_KnownClient_ReturnsTokenAndKeepsItInCache()
        {
            // Both calls share one client and its cache, so the second token must equal the first.
            var clients = _fixture.Clients(_fixture.Config());
            var body = new AuthBody { ClientId = MenuAppServerFixture.ClientId, ClientSecret = MenuAppServerFixture.ClientSecret };

            var first = clients.Auth.GetAuthToken(body);
            var second = clients.Auth.GetAuthToken(body);

            Assert.True(first.IsSuccessful);
            Assert.Equal("OK", first.Data.Status);
            Assert.False(string.IsNullOrWhiteSpace(first.Data.Data.Token));
            Assert.Equal(first.Data.Data.Token, second.Data.Data.Token);
        }

        [Fact]
        public void GetAuthToken_WrongSecret_FailsAndIsNotCached()
        {
            var clients = _fixture.Clients(_fixture.Config("wrong"));

            var response = clients.Auth.GetAuthToken(new AuthBody { ClientId = MenuAppServerFixture.ClientId, ClientSecret = "wrong" });

            Assert.False(response.IsSuccessful);
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            // A count of 0 shows that the failed response left no entry in the client's memory
            // cache.
            Assert.Equal(0, clients.Memory.Count);
        }

        [Fact]
        public void CalculateDiscount_KnownCoupon_DiscountsItsItems()
        {
            var response = _fixture.Clients(_fixture.Config()).Loyalty
                .CalculateDiscount(new CalculateBody { Discounts = Coupon("PIZZA2024"), Ticket = Ticket() });

            Assert.True(response.IsSuccessful);
            var data = response.Data.Data;
            // A subtotal of 23 minus a discount of 4 gives the total of 19. The coupon's discount
            // touches only the Margherita line, which carries 2 of it.
            Assert.Equal(23m, data.Ticket.Subtotal);
            Assert.Equal(4m, data.Ticket.Discount);
            Assert.Equal(19m, data.Ticket.Total);
            var item = Assert.Single(data.Discounts.Single().Items);
            Assert.Equal("Margherita", item.Name);
            Assert.Equal(2m, item.Discount);
        }

        [Fact]
        public void CalculateDiscount_WithoutValidToken_IsUnauthorized()
        {
            // The loyalty client gets its token with the wrong secret from this config, and the
            // Unauthorized status reaches the caller of CalculateDiscount.
            var response = _fixture.Clients(_fixture.Config("wrong")).Loyalty
                .CalculateDiscount(new CalculateBody { Discounts = Coupon("PIZZA2024"), Ticket = Ticket() });

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public void CalculateDiscount_UnknownCoupon_IsNotFound()
        {
            var response = _fixture.Clients(_fixture.Config()).Loyalty
                .CalculateDiscount(new CalculateBody { Discounts = Coupon("NOSUCHONE"), Ticket = Ticket() });

            Assert.False(response.IsSuccessful);
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public void ConfirmTicket_Coupon_RedeemsIt()
        {
            var loyalty = _fixture.Clients(_fixture.Config()).Loyalty;

            var confirmed = loyalty.ConfirmTicket(new ConfirmBody { Discounts = Coupon("PIZZA2024"), Ticket = Ticket() });
            // Once confirmation has redeemed the coupon, the same coupon in a new calculation
            // gives NotFound, just as a coupon the server never knew does.
            var again = loyalty.CalculateDiscount(new CalculateBody { Discounts = Coupon("PIZZA2024"), Ticket = Ticket() });

            Assert.True(confirmed.IsSuccessful);
            Assert.Equal(4m, confirmed.Data.Data.Ticket.Discount);
            Assert.Equal(HttpStatusCode.NotFound, again.StatusCode);
        }

        [Fact]
        public void ConfirmTicket_LoyaltyCode_AccruesPoints()
        {
            var loyalty = _fixture.Clients(_fixture.Config()).Loyalty;

            var confirmed = loyalty.ConfirmTicket(new ConfirmBody { LoyaltyCode = "1234567890", Ticket = Ticket() });

            Assert.True(confirmed.IsSuccessful);
            // 1.15 points is what the server accrues on the 23 ticket for this loyalty code.
            Assert.Equal(1.15m, confirmed.Data.Data.PointsAccrued);
        }

        [Fact]
        public void Requests_UnreachableServer_HaveStatusCodeZero()
        {
            var config = _fixture.Config();
            // Stopping the server after taking its config leaves its port with no listener. Both
            // clients then get no response at all and report status 0 instead of throwing.
            _fixture.Dispose();

            var clients = _fixture.Clients(config);
            var auth = clients.Auth.GetAuthToken(new AuthBody { ClientId = config.ClientId, ClientSecret = config.ClientSecret });
            var confirmed = clients.Loyalty.ConfirmTicket(new ConfirmBody { LoyaltyCode = "1234567890", Ticket = Ticket() });

            Assert.Equal((HttpStatusCode)0, auth.StatusCode);
            Assert.Equal((HttpStatusCode)0, confirmed.StatusCode);
        }
    }
}
