// Flight.Resource: one of the preset firms' text classes.
// Each member reads its key from the preset texts (PresetTexts).
using Flight.Company;

namespace Flight
{
    public static class Resource
    {
        public static class v1x15
        {
            public static string s() => PresetTexts.Get("Resource.v1x15");
        }

        public static class v6x1
        {
            public static string z() => PresetTexts.Get("Resource.v6x1");
        }

        public static class v6x2
        {
            public static string n() => PresetTexts.Get("Resource.v6x2");
        }

        public static class v6x3
        {
            public static string a() => PresetTexts.Get("Resource.v6x3");
            public static string h() => PresetTexts.Get("Resource.v6x3");
        }

        public static class v6x4
        {
            public static string m() => PresetTexts.Get("Resource.v6x4");
        }

        public static class v6x5
        {
            public static string j() => PresetTexts.Get("Resource.v6x5");
        }

        public static class v6x6
        {
            public static string g() => PresetTexts.Get("Resource.v6x6");
        }

        public static class v6x7
        {
            public static string g() => PresetTexts.Get("Resource.v6x7");
            public static string j() => PresetTexts.Get("Resource.v6x7");
            public static string l() => PresetTexts.Get("Resource.v6x7");
            public static string m() => PresetTexts.Get("Resource.v6x7");
            public static string n() => PresetTexts.Get("Resource.v6x7");
            public static string o() => PresetTexts.Get("Resource.v6x7");
            public static string p() => PresetTexts.Get("Resource.v6x7");
            public static string q() => PresetTexts.Get("Resource.v6x7");
        }

        public static class v6x8
        {
            public static string a() => PresetTexts.Get("Resource.v6x8");
        }

        public static class v6x9
        {
            public static string v() => PresetTexts.Get("Resource.v6x9");
        }

        public static class v6x10
        {
            public static string o() => PresetTexts.Get("Resource.v6x10");
            public static string x() => PresetTexts.Get("Resource.v6x10");
        }

        public static class v6x11
        {
            public static string r() => PresetTexts.Get("Resource.v6x11");
            public static string y() => PresetTexts.Get("Resource.v6x11");
        }

        public static class v6x12
        {
            public static string s() => PresetTexts.Get("Resource.v6x12");
        }

        public static class v6x13
        {
            public static string c() => PresetTexts.Get("Resource.v6x13");
        }

        public static class v6x14
        {
            public static string t() => PresetTexts.Get("Resource.v6x14");
        }

        public static class v6x15
        {
            public static string y() => PresetTexts.Get("Resource.v6x15");
        }

        public static class v6x16
        {
            public static string w() => PresetTexts.Get("Resource.v6x16");
        }

        public static class v6x17
        {
            public static string r() => PresetTexts.Get("Resource.v6x17");
        }

        public static class v6x18
        {
            public static string k() => PresetTexts.Get("Resource.v6x18");
        }

        public static class v6x19
        {
            public static string f() => PresetTexts.Get("Resource.v6x19");
        }

        public static class v6x20
        {
            public static string x() => PresetTexts.Get("Resource.v6x20");
            public static string y() => PresetTexts.Get("Resource.v6x20");
        }

        public static class v6x21
        {
            public static string w() => PresetTexts.Get("Resource.v6x21");
            public static string y() => PresetTexts.Get("Resource.v6x21");
        }

        public static class v6x22
        {
            public static string a() => PresetTexts.Get("Resource.v6x22");
            public static string q() => PresetTexts.Get("Resource.v6x22");
            public static string w() => PresetTexts.Get("Resource.v6x22");
        }

        public static class v6x23
        {
            public static string g() => PresetTexts.Get("Resource.v6x23");
            public static string o() => PresetTexts.Get("Resource.v6x23");
        }

        public static class v6x24
        {
            public static string e() => PresetTexts.Get("Resource.v6x24");
        }

        public static class v6x25
        {
            public static string p() => PresetTexts.Get("Resource.v6x25");
        }

        public static class v6x26
        {
            public static string a() => PresetTexts.Get("Resource.v6x26");
        }

        public static class v6x27
        {
            public static string a() => PresetTexts.Get("Resource.v6x27");
        }

        public static class v6x28
        {
            public static string a() => PresetTexts.Get("Resource.v6x28");
        }

        public static class v6x29
        {
            public static string a() => PresetTexts.Get("Resource.v6x29");
        }

        public static class v6x30
        {
            public static string a() => PresetTexts.Get("Resource.v6x30");
        }

        public static class v6x31
        {
            public static string a() => PresetTexts.Get("Resource.v6x31");
        }

        public static class v12x23
        {
            public static string w() => PresetTexts.Get("Resource.v12x23");
        }

        public static class v15x9
        {
            public static string i() => PresetTexts.Get("Resource.v15x9");
        }

        public static class v15x14
        {
            public static string c() => PresetTexts.Get("Resource.v15x14");
        }

        public static class v15x15
        {
            public static string e() => PresetTexts.Get("Resource.v15x15");
        }

        public static class v15x16
        {
            public static string e() => PresetTexts.Get("Resource.v15x16");
        }

        public static class v15x17
        {
            public static string e() => PresetTexts.Get("Resource.v15x17");
        }

        public static class v15x18
        {
            public static string e() => PresetTexts.Get("Resource.v15x18");
        }

        public static class v15x19
        {
            public static string e() => PresetTexts.Get("Resource.v15x19");
        }

        public static class v15x20
        {
            public static string g() => PresetTexts.Get("Resource.v15x20");
        }

        public static class v15x21
        {
            public static string k() => PresetTexts.Get("Resource.v15x21");
        }

        public static class v15x22
        {
            public static string x() => PresetTexts.Get("Resource.v15x22");
        }

        public static class v15x23
        {
            public static string t() => PresetTexts.Get("Resource.v15x23");
        }

        public static class v15x24
        {
            public static string k() => PresetTexts.Get("Resource.v15x24");
        }

        public static class v15x25
        {
            public static string h() => PresetTexts.Get("Resource.v15x25");
        }

        public static class v15x26
        {
            public static string r() => PresetTexts.Get("Resource.v15x26");
        }

        public static class v15x27
        {
            public static string n() => PresetTexts.Get("Resource.v15x27");
        }

        public static class v15x28
        {
            public static string s() => PresetTexts.Get("Resource.v15x28");
        }

        public static class v15x29
        {
            public static string j() => PresetTexts.Get("Resource.v15x29");
        }

        public static class v15x30
        {
            public static string t() => PresetTexts.Get("Resource.v15x30");
        }

        public static class v15x31
        {
            public static string i() => PresetTexts.Get("Resource.v15x31");
            public static string k() => PresetTexts.Get("Resource.v15x31");
        }

        public static class v17x1
        {
            public static string f() => PresetTexts.Get("Resource.v17x1");
        }

        public static class v17x2
        {
            public static string k() => PresetTexts.Get("Resource.v17x2");
        }

        public static class v17x3
        {
            public static string k() => PresetTexts.Get("Resource.v17x3");
        }

        public static class v17x4
        {
            public static string c() => PresetTexts.Get("Resource.v17x4");
        }

        public static class v17x5
        {
            public static string e() => PresetTexts.Get("Resource.v17x5");
        }

        public static class v17x6
        {
            public static string c() => PresetTexts.Get("Resource.v17x6");
        }

        public static class v17x7
        {
            public static string d() => PresetTexts.Get("Resource.v17x7");
        }

        public static class v17x8
        {
            public static string e() => PresetTexts.Get("Resource.v17x8");
        }

        public static class v17x9
        {
            public static string g() => PresetTexts.Get("Resource.v17x9");
        }

        public static class v17x10
        {
            public static string g() => PresetTexts.Get("Resource.v17x10");
        }

        public static class v17x11
        {
            public static string i() => PresetTexts.Get("Resource.v17x11");
        }

        public static class v17x12
        {
            public static string j() => PresetTexts.Get("Resource.v17x12");
        }

        public static class v17x13
        {
            public static string g() => PresetTexts.Get("Resource.v17x13");
        }

        public static class v17x14
        {
            public static string h() => PresetTexts.Get("Resource.v17x14");
        }

        public static class v17x15
        {
            public static string k() => PresetTexts.Get("Resource.v17x15");
        }

        public static class v17x16
        {
            public static string f() => PresetTexts.Get("Resource.v17x16");
        }

        public static class v17x17
        {
            public static string h() => PresetTexts.Get("Resource.v17x17");
        }

        public static class v17x18
        {
            public static string k() => PresetTexts.Get("Resource.v17x18");
        }

        public static class v17x19
        {
            public static string h() => PresetTexts.Get("Resource.v17x19");
        }

        public static class v17x20
        {
            public static string d() => PresetTexts.Get("Resource.v17x20");
        }

        public static class v17x21
        {
            public static string i() => PresetTexts.Get("Resource.v17x21");
        }

        public static class v17x22
        {
            public static string o() => PresetTexts.Get("Resource.v17x22");
        }

        public static class v17x23
        {
            public static string l() => PresetTexts.Get("Resource.v17x23");
        }

        public static class v17x24
        {
            public static string h() => PresetTexts.Get("Resource.v17x24");
        }

        public static class v17x25
        {
            public static string a() => PresetTexts.Get("Resource.v17x25");
        }

        public static class v20x34
        {
            public static string q() => PresetTexts.Get("Resource.v20x34");
        }

        public static class v21x13
        {
            public static string e() => PresetTexts.Get("Resource.v21x13");
        }

        public static class v21x15
        {
            public static string r() => PresetTexts.Get("Resource.v21x15");
        }

        public static class v23x31
        {
            public static string h() => PresetTexts.Get("Resource.v23x31");
        }

        public static class v23x34
        {
            public static string l() => PresetTexts.Get("Resource.v23x34");
        }

        public static class v24x1
        {
            public static string i() => PresetTexts.Get("Resource.v24x1");
        }

        public static class v24x2
        {
            public static string s() => PresetTexts.Get("Resource.v24x2");
        }

        public static class v24x3
        {
            public static string v() => PresetTexts.Get("Resource.v24x3");
        }

        public static class v24x4
        {
            public static string x() => PresetTexts.Get("Resource.v24x4");
        }

        public static class v24x5
        {
            public static string s() => PresetTexts.Get("Resource.v24x5");
        }

        public static class v24x6
        {
            public static string a() => PresetTexts.Get("Resource.v24x6");
        }

        public static class v24x7
        {
            public static string a() => PresetTexts.Get("Resource.v24x7");
        }

        public static class v24x8
        {
            public static string e() => PresetTexts.Get("Resource.v24x8");
        }

        public static class v24x9
        {
            public static string r() => PresetTexts.Get("Resource.v24x9");
        }

        public static class v24x10
        {
            public static string q() => PresetTexts.Get("Resource.v24x10");
        }

        public static class v24x11
        {
            public static string w() => PresetTexts.Get("Resource.v24x11");
        }

        public static class v24x12
        {
            public static string j() => PresetTexts.Get("Resource.v24x12");
        }

        public static class v24x13
        {
            public static string k() => PresetTexts.Get("Resource.v24x13");
        }

        public static class v24x14
        {
            public static string g() => PresetTexts.Get("Resource.v24x14");
        }

        public static class v24x15
        {
            public static string u() => PresetTexts.Get("Resource.v24x15");
        }

        public static class v24x16
        {
            public static string g() => PresetTexts.Get("Resource.v24x16");
        }

        public static class v24x17
        {
            public static string i() => PresetTexts.Get("Resource.v24x17");
        }

        public static class v24x18
        {
            public static string o() => PresetTexts.Get("Resource.v24x18");
        }

        public static class v24x19
        {
            public static string e() => PresetTexts.Get("Resource.v24x19");
        }

        public static class v24x20
        {
            public static string x() => PresetTexts.Get("Resource.v24x20");
        }

        public static class v24x21
        {
            public static string b() => PresetTexts.Get("Resource.v24x21");
        }

        public static class v24x22
        {
            public static string f() => PresetTexts.Get("Resource.v24x22");
        }

        public static class v24x23
        {
            public static string f() => PresetTexts.Get("Resource.v24x23");
        }

        public static class v24x24
        {
            public static string e() => PresetTexts.Get("Resource.v24x24");
        }

        public static class v24x25
        {
            public static string k() => PresetTexts.Get("Resource.v24x25");
        }

        public static class v24x26
        {
            public static string g() => PresetTexts.Get("Resource.v24x26");
        }

        public static class v24x27
        {
            public static string n() => PresetTexts.Get("Resource.v24x27");
        }

        public static class v24x28
        {
            public static string t() => PresetTexts.Get("Resource.v24x28");
        }

        public static class v24x29
        {
            public static string n() => PresetTexts.Get("Resource.v24x29");
        }

        public static class v24x30
        {
            public static string t() => PresetTexts.Get("Resource.v24x30");
        }

        public static class v24x31
        {
            public static string g() => PresetTexts.Get("Resource.v24x31");
        }

        public static class v24x32
        {
            public static string j() => PresetTexts.Get("Resource.v24x32");
        }

        public static class v24x33
        {
            public static string n() => PresetTexts.Get("Resource.v24x33");
        }

        public static class v24x34
        {
            public static string s() => PresetTexts.Get("Resource.v24x34");
        }

        public static class v24x35
        {
            public static string j() => PresetTexts.Get("Resource.v24x35");
        }

        public static class v24x36
        {
            public static string q() => PresetTexts.Get("Resource.v24x36");
        }

        public static class v24x37
        {
            public static string k() => PresetTexts.Get("Resource.v24x37");
        }

        public static class v24x38
        {
            public static string p() => PresetTexts.Get("Resource.v24x38");
        }

        public static class v24x39
        {
            public static string o() => PresetTexts.Get("Resource.v24x39");
        }

        public static class v24x40
        {
            public static string p() => PresetTexts.Get("Resource.v24x40");
        }

        public static class v24x41
        {
            public static string y() => PresetTexts.Get("Resource.v24x41");
        }

        public static class v24x42
        {
            public static string q() => PresetTexts.Get("Resource.v24x42");
        }

        public static class v24x43
        {
            public static string y() => PresetTexts.Get("Resource.v24x43");
        }

        public static class v24x44
        {
            public static string d() => PresetTexts.Get("Resource.v24x44");
        }

        public static class v24x45
        {
            public static string f() => PresetTexts.Get("Resource.v24x45");
        }

        public static class v24x46
        {
            public static string g() => PresetTexts.Get("Resource.v24x46");
        }

        public static class v24x47
        {
            public static string y() => PresetTexts.Get("Resource.v24x47");
        }

        public static class v24x48
        {
            public static string o() => PresetTexts.Get("Resource.v24x48");
        }

        public static class v24x49
        {
            public static string n() => PresetTexts.Get("Resource.v24x49");
        }

        public static class v24x50
        {
            public static string u() => PresetTexts.Get("Resource.v24x50");
        }

        public static class v24x51
        {
            public static string o() => PresetTexts.Get("Resource.v24x51");
        }

        public static class v24x52
        {
            public static string t() => PresetTexts.Get("Resource.v24x52");
        }

        public static class v24x53
        {
            public static string e() => PresetTexts.Get("Resource.v24x53");
        }

        public static class v24x54
        {
            public static string s() => PresetTexts.Get("Resource.v24x54");
        }

        public static class v24x55
        {
            public static string p() => PresetTexts.Get("Resource.v24x55");
        }

        public static class v24x56
        {
            public static string a() => PresetTexts.Get("Resource.v24x56");
        }

        public static class v24x57
        {
            public static string a() => PresetTexts.Get("Resource.v24x57");
        }

        public static class v25x1
        {
            public static string v() => PresetTexts.Get("Resource.v25x1");
        }

        public static class v25x2
        {
            public static string a() => PresetTexts.Get("Resource.v25x2");
        }

        public static class v25x3
        {
            public static string j() => PresetTexts.Get("Resource.v25x3");
        }

        public static class v25x4
        {
            public static string x() => PresetTexts.Get("Resource.v25x4");
        }

        public static class v25x5
        {
            public static string v() => PresetTexts.Get("Resource.v25x5");
        }

        public static class v25x6
        {
            public static string j() => PresetTexts.Get("Resource.v25x6");
        }

        public static class v25x7
        {
            public static string v() => PresetTexts.Get("Resource.v25x7");
        }

        public static class v25x8
        {
            public static string k() => PresetTexts.Get("Resource.v25x8");
        }

        public static class v25x9
        {
            public static string q() => PresetTexts.Get("Resource.v25x9");
        }

        public static class v25x10
        {
            public static string k() => PresetTexts.Get("Resource.v25x10");
        }

        public static class v25x11
        {
            public static string u() => PresetTexts.Get("Resource.v25x11");
        }

        public static class v25x12
        {
            public static string n() => PresetTexts.Get("Resource.v25x12");
        }

        public static class v25x13
        {
            public static string a() => PresetTexts.Get("Resource.v25x13");
        }

        public static class v25x14
        {
            public static string d() => PresetTexts.Get("Resource.v25x14");
        }

        public static class v25x15
        {
            public static string e() => PresetTexts.Get("Resource.v25x15");
        }

        public static class v25x16
        {
            public static string f() => PresetTexts.Get("Resource.v25x16");
        }

        public static class v25x17
        {
            public static string b() => PresetTexts.Get("Resource.v25x17");
        }

        public static class v25x18
        {
            public static string e() => PresetTexts.Get("Resource.v25x18");
        }

        public static class v25x19
        {
            public static string d() => PresetTexts.Get("Resource.v25x19");
        }

        public static class v25x20
        {
            public static string j() => PresetTexts.Get("Resource.v25x20");
        }

        public static class v25x21
        {
            public static string c() => PresetTexts.Get("Resource.v25x21");
        }

        public static class v25x22
        {
            public static string a() => PresetTexts.Get("Resource.v25x22");
        }

        public static class v25x23
        {
            public static string a() => PresetTexts.Get("Resource.v25x23");
        }
    }
}
