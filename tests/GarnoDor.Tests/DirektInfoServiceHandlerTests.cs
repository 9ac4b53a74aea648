/*
 * Tests DirektInfoServiceHandler's searches against a local DirektInfo server that answers from
 * register.xml. The static constructor starts that server once for the class and makes it the
 * default web proxy. Each test then checks the people that SearchPerson returns.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GarnoDor;
using Xunit;

namespace GarnoDor.Tests
{
    /// <summary>
    /// Searches through DirektInfoServiceHandler, answered by the DirektInfo stand-in as HTTP proxy
    /// </summary>
    public class DirektInfoServiceHandlerTests
    {
        static DirektInfoServiceHandlerTests()
        {
            // Binding port 0 lets the operating system choose a free port, which is read and
            // released for the server to use.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            DirektInfo.Program.Start(port);
            // WebRequest calls that use the default proxy are now sent to the local server.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        [Fact]
        public void SearchByNameGivesEachPersonOnceWithAllListings()
        {
            Assert.True(DirektInfoServiceHandler.Connect());
            Assert.True(DirektInfoServiceHandler.Connected);
            DirektInfoPerson kari = Assert.Single(DirektInfoServiceHandler.SearchPerson("Kari Nordmann"));
            Assert.Equal("Kari Nordmann", kari.Name);
            Assert.Equal("Storgata 1B", kari.Address);
            Assert.Equal("0155", kari.PinCode);
            Assert.Equal("22334455", kari.Phone);
            Assert.Equal("91234567", kari.Mobile);
            Assert.Equal(new DateTime(1980, 5, 17), kari.BirthDate);
            Assert.Equal(3, DirektInfoServiceHandler.SearchPerson("nordmann").Count);
            Assert.Equal("Nordmann & Sønn AS", Assert.Single(DirektInfoServiceHandler.SearchPerson("Nordmann & Sønn")).Name);
        }

        [Fact]
        public void SearchByPhoneNumberFindsCompanyByItsExtraText()
        {
            Assert.Equal("Nordmann & Sønn AS", Assert.Single(DirektInfoServiceHandler.SearchPerson("55667788")).Name);
        }

        [Fact]
        public void NorwegianLettersAreFoldedInQueryAndKeptInName()
        {
            // The server lower-cases and maps ø to o and å to a, so this mixed-case query still
            // matches, while the returned name keeps its original letters.
            Assert.Equal("Bjørn Ødegård", Assert.Single(DirektInfoServiceHandler.SearchPerson("BJØRN ødegård")).Name);
        }

        [Theory]
        [InlineData("nobody")]
        [InlineData("")]
        [InlineData(null)]
        public void NoMatchEmptyOrNullQueryGivesEmptyList(string searchcondition)
        {
            // If the query has no terms, the server matches no hits and returns a count of zero.
            Assert.Empty(DirektInfoServiceHandler.SearchPerson(searchcondition));
        }
    }
}
