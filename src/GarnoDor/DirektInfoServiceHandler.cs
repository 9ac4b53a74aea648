/*
 * Searches a remote telephone directory over HTTP for people or companies and turns the XML reply
 * into DirektInfoPerson objects. SearchPerson normalizes the query, sends one request, loads the
 * response into an XmlDocument, then walks a fixed node path to each match and merges the fields
 * of its "duplicate" children into one person. Any exception during a search yields an empty list
 * instead of propagating. Connect and Connected keep no state and report true; SearchPerson does
 * not depend on them.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace GarnoDor
{
    public static class DirektInfoServiceHandler
    {
        /// <summary>
        /// Connect to the DirektInfo 'service'. Which may be at a web page.
        /// </summary>
        /// <returns>True if connection was successfull</returns>
        public static bool Connect()
        {
            // Nothing is checked here, so callers cannot learn of an unreachable service from this
            // result.
            return true;
        }

        /// <summary>
        /// Search through the DirektInfo register for someone
        /// </summary>
        /// <param name="searchcondition">Name, phone number</param>
        /// <returns>A list of found person / companies. Empty list if none found</returns>
        public static List<DirektInfoPerson> SearchPerson(string searchcondition)
        {
            try
            {
                // Lowercasing comes first so the replacements only need lowercase letters, e.g.
                // "Ærø" becomes "ærø" and then "aro". A null condition throws here and the catch
                // returns an empty list.
                searchcondition = searchcondition.ToLower();
                searchcondition = searchcondition.Replace('æ', 'a');
                searchcondition = searchcondition.Replace('ø', 'o');
                searchcondition = searchcondition.Replace('å', 'a');
                List<DirektInfoPerson> persons = new List<DirektInfoPerson>();
                Uri uriSearch = new Uri("http://bedrift.telefonkatalogen.no/tk/search.php?username=YOUR_USERNAME&password=YOUR_PASSWORD&qry=" + WebUtility.UrlEncode(searchcondition) + "&from=1&to=50&format=xml");
                WebRequest request = WebRequest.Create(uriSearch);
                XmlDocument doc;
                using (WebResponse response = request.GetResponse())
                {
                    doc = new XmlDocument();
                    // With no resolver, loading fetches no external DTDs or entities referenced by
                    // the response.
                    doc.XmlResolver = null;
                    doc.Load(new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8));
                }
                // The result list is found by position: the second child of the node after the
                // document's first node. A reply of another shape makes a later access throw,
                // which ends in an empty list.
                XmlNode source = doc.FirstChild.NextSibling.ChildNodes[1];
                foreach (XmlNode node in source.ChildNodes)
                {
                    XmlNode singleMatch = node.FirstChild.FirstChild;
                    string firstName = "";
                    string lastName = "";
                    string extraText = "";
                    string streetAddress = "";
                    string houseNumber = "";
                    string entrance = "";
                    string pincode = "";
                    string birthdate = "";
                    List<string> numbers=new List<string>();
                    List<string> numberTypes = new List<string>();
                    // Every "duplicate" child is read: single fields are overwritten by later
                    // duplicates, while phone numbers and their types are appended, so numbers
                    // from all duplicates add up.
                    foreach (XmlNode similarResults in singleMatch.ChildNodes)
                    {
                        if (similarResults.Name.ToLower() == "duplicate")
                        {
                            foreach (XmlNode personVariable in similarResults.FirstChild.ChildNodes)
                            {
                                switch (personVariable.Name.ToLower())
                                {
                                    case "fornavn":
                                        firstName = personVariable.InnerText;
                                        break;
                                    case "etternavn":
                                        lastName = personVariable.InnerText;
                                        break;
                                    case "ekstratekst":
                                        extraText = personVariable.InnerText;
                                        break;
                                    case "tlfnr":
                                        numbers.Add(personVariable.InnerText);
                                        break;
                                    case "apparattype":
                                        numberTypes.Add(personVariable.InnerText);
                                        break;
                                    case "veinavn":
                                        streetAddress = personVariable.InnerText;
                                        break;
                                    case "husnr":
                                        houseNumber = personVariable.InnerText;
                                        break;
                                    case "oppgang":
                                        entrance = personVariable.InnerText;
                                        break;
                                    case "postnr":
                                        pincode = personVariable.InnerText;
                                        break;
                                    case "fodselsdato":
                                        birthdate = personVariable.InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    DirektInfoPerson person = new DirektInfoPerson();
                    person.Name = firstName + " " + lastName;
                    // Length 1 means both name parts were empty and only the joining space
                    // remains, so the extra text is used, as for company entries.
                    if (person.Name.Length == 1)
                    {
                        person.Name = extraText;
                    }
                    // The entrance is joined to the house number without a space, e.g. "Storgata",
                    // "5", "B" gives "Storgata 5B".
                    person.Address = streetAddress + " " + houseNumber + entrance;
                    person.PinCode = pincode;
                    // Numbers and types are paired by index. A number typed "M" becomes Mobile;
                    // any other or missing type makes it Phone, and when several share a kind the
                    // last one wins.
                    for (int ii = 0; ii < numbers.Count; ii++)
                    {
                        if (numberTypes.Count > ii && numberTypes[ii] == "M")
                        {
                            person.Mobile = numbers[ii];
                        }
                        else
                        {
                            person.Phone = numbers[ii];
                        }
                    }
                    if (birthdate.Length > 0)
                    {
                        // The date is parsed with the current culture; a value it cannot read
                        // throws and the catch discards every result, not only this person.
                        person.BirthDate = DateTime.Parse(birthdate);
                    }
                    // Entries whose final name is empty or a single character, such as a missing
                    // extra text, are left out.
                    if (person.Name.Length > 1)
                    {
                        persons.Add(person);
                    }
                }

                return persons;
            }
            catch (Exception)
            {
                // Network errors, unexpected XML and bad dates all end here, so callers cannot
                // tell them apart from a search with no matches.
                return new List<DirektInfoPerson>();
            }
        }

        /// <summary>
        /// Are we connected to the service. This may be a web service.. so not sure it works. 
        /// </summary>
        public static bool Connected
        {
            get
            {
                // Always true; no connection state is kept or checked.
                return true;
            }
        }

    }
}
