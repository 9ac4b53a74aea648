#:project ../src/GarnoDor/GarnoDor.csproj
#:property PublishAot=false
// Searches the DirektInfo register for the words given, e.g. `dotnet run examples/Search.cs -- kari nordmann`
using System;
using GarnoDor;

DirektInfoServiceHandler.Connect();
// With no arguments the query is empty.
foreach (DirektInfoPerson person in DirektInfoServiceHandler.SearchPerson(string.Join(" ", args)))
{
    // A missing birth date adds nothing here, so the line ends in a comma.
    Console.WriteLine(person.Name + ", " + person.Address + ", " + person.PinCode + ", " + person.Phone + ", " + person.Mobile + ", " + person.BirthDate?.ToString("yyyy-MM-dd"));
}
