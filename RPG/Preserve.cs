using System;

namespace RPG
{
    // From: http://stackoverflow.com/questions/2199269/how-to-prevent-the-net-linker-from-linking-the-constructor-used-in-a-test
    // Another strategy for keeping code is to create a file called "link.xml" with this contents:
    //
    //           <linker>
    //	               <assembly fullname="Mono.Data.Sqlite"/>
    //          </linker>
    //
    // Getting links.xml to bypass the device linker also needs extra build arguments.
    //
    // It looks like this:
    //      Build agrument: --nolink=Newtonsoft.Json --nolink=System.Runtime.Serialization --nolink=System.ComponentModel.Composition --custom_link_flags=--dont-link-ns=System.Xml.Serialization

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class Preserve : Attribute
    {
        //Public Fields
        public bool AllMembers;

    }	// end of Preserve
}
