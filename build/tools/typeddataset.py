#!/usr/bin/env python3
"""Build tool (not part of the program): writes the code of a typed DataSet from its .xsd, in the
form the Visual Studio DataSet designer (System.Data.Design.TypedDataSetGenerator) gives it. Run
from the repository root:

    python3 build/tools/typeddataset.py             # every DataSet of DATASETS below
    python3 build/tools/typeddataset.py X.xsd       # that one

Where the source already holds a slice of a DataSet's generated code, the slice's file is
named in DATASETS: the members and attributes it declares are left out of the output, which then
holds the rest of the class as a second partial file.

The .xsd is the DataSet designer's: one element with msdata:IsDataSet="true", whose choice holds one
element per table; a table's sequence holds its columns (minOccurs="0": the column takes DBNull;
msdata:DataType for Guid; xs:maxLength for strings; default; msdata:AutoIncrement, msdata:ReadOnly). An
xs:unique gives a unique constraint, with msdata:PrimaryKey="true" the key. A relation is an xs:keyref
(with its foreign key constraint: msdata:DeleteRule, msdata:UpdateRule, msdata:ConstraintOnly) or an
msdata:Relationship in the schema's xs:appinfo (no constraint); msprop:Generator_ParentPropName and
msprop:Generator_ChildPropName name its row members where the designer's names are not wanted.
"""
import os, re, sys
import xml.etree.ElementTree as ET

ROOT = os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', '..'))

# (xsd, C# namespace, output file, slices of the same class that the source holds)
DATASETS = [
    ('Teldevex.Heureka.DomainLayer.Import.ClimateScenario/src/DB/ScenarioDataSet.xsd', 'Teldevex.Heureka.DomainLayer.ClimateModel.DB',
     'Teldevex.Heureka.DomainLayer.Import.ClimateScenario/src/DB/ScenarioDataSet.Designer.cs', []),
    ('Teldevex.Heureka.DomainLayer.Import.GIS/src/Map/dsGis.xsd', 'Teldevex.Heureka.DomainLayer',
     'Teldevex.Heureka.DomainLayer.Import.GIS/src/Map/dsGis.Designer.cs', []),
    ('Teldevex.Heureka.DomainLayer.Imputation/src/ImputationDataSet.xsd', 'Teldevex.Heureka.DomainLayer.Imputation',
     'Teldevex.Heureka.DomainLayer.Imputation/src/ImputationDataSet.Tables.Designer.cs',
     ['Teldevex.Heureka.DomainLayer.Imputation/src/ImputationDataSet.Designer.cs']),
    ('Teldevex.Heureka.DomainLayer.Inventory/src/InventoryDataSet.xsd', 'Teldevex.Heureka.DomainLayer.Inventory',
     'Teldevex.Heureka.DomainLayer.Inventory/src/InventoryDataSet.Designer.cs', []),
    ('Teldevex.Heureka.DomainLayer.StratificationPackage/src/StratificationDataSet.xsd', 'Teldevex.Heureka.DomainLayer.StratificationPackage',
     'Teldevex.Heureka.DomainLayer.StratificationPackage/src/StratificationDataSet.Designer.cs', []),
]

XS = '{http://www.w3.org/2001/XMLSchema}'
MSDATA = '{urn:schemas-microsoft-com:xml-msdata}'
MSPROP = '{urn:schemas-microsoft-com:xml-msprop}'
G = 'global::'
ATTR = ('[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]\n'
        '[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]')

TYPES = {
    'xs:string': 'string', 'xs:int': 'int', 'xs:short': 'short', 'xs:long': 'long', 'xs:double': 'double',
    'xs:float': 'float', 'xs:decimal': 'decimal', 'xs:boolean': 'bool', 'xs:dateTime': 'global::System.DateTime',
    'xs:base64Binary': 'byte[]', 'xs:unsignedByte': 'byte',
}


# The end of GetTypedDataSetSchema and GetTypedTableSchema: the DataSet's schema is added to the set
# unless an equal one is there already.
SCHEMA_TAIL = '''    global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
    if (xs.Contains(dsSchema.TargetNamespace)) {
        global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
        global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
        try {
            global::System.Xml.Schema.XmlSchema schema = null;
            dsSchema.Write(s1);
            for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                s2.SetLength(0);
                schema.Write(s2);
                if ((s1.Length == s2.Length)) {
                    s1.Position = 0;
                    s2.Position = 0;
                    for (; ((s1.Position != s1.Length) 
                                && (s1.ReadByte() == s2.ReadByte())); ) {
                        ;
                    }
                    if ((s1.Position == s1.Length)) {
                        return type;
                    }
                }
            }
        }
        finally {
            if ((s1 != null)) {
                s1.Close();
            }
            if ((s2 != null)) {
                s2.Close();
            }
        }
    }
    xs.Add(dsSchema);
    return type;
}
'''


class Column:
    def __init__(self, e):
        self.name = e.get('name')
        t = e.get('type')
        if t is None:
            r = e.find(f'{XS}simpleType/{XS}restriction')
            t = r.get('base')
            ml = r.find(f'{XS}maxLength')
            self.maxlength = ml.get('value') if ml is not None else None
        else:
            self.maxlength = None
        dt = e.get(f'{MSDATA}DataType')
        self.type = G + dt.split(',')[0] if dt else TYPES[t]
        self.nullable = e.get('minOccurs') == '0'
        self.autoinc = e.get(f'{MSDATA}AutoIncrement') == 'true'
        self.seed = e.get(f'{MSDATA}AutoIncrementSeed')
        self.step = e.get(f'{MSDATA}AutoIncrementStep')
        self.readonly = e.get(f'{MSDATA}ReadOnly') == 'true'
        self.default = e.get('default')
        self.unique = False


class Table:
    def __init__(self, e):
        self.name = e.get('name')
        self.columns = [Column(c) for c in e.findall(f'{XS}complexType/{XS}sequence/{XS}element')]
        self.key = None
        self.uniques = []
        self.parents = []   # relations in which this table is the child
        self.children = []  # relations in which this table is the parent

    def col(self, name):
        return next(c for c in self.columns if c.name == name)


def xpath_table(x):
    return x.split(':')[-1].lstrip('.//')


class Relation:
    def __init__(self, name, parent, pcols, child, ccols, fk, e):
        self.name, self.parent, self.pcols, self.child, self.ccols, self.fk = name, parent, pcols, child, ccols, fk
        self.delete = e.get(f'{MSDATA}DeleteRule', 'Cascade')
        self.update = e.get(f'{MSDATA}UpdateRule', 'Cascade')
        self.constraint_only = e.get(f'{MSDATA}ConstraintOnly') == 'true'
        self.parent_prop = e.get(f'{MSPROP}Generator_ParentPropName')
        self.child_prop = e.get(f'{MSPROP}Generator_ChildPropName')


def name_relations(tables):
    """The designer's member names: <Parent>Row and Get<Child>Rows, with By<Relation> where one table
    pair has several relations."""
    for t in tables:
        for r in t.parents:
            same = [x for x in t.parents if x.parent is r.parent and not x.constraint_only]
            r.parent_prop = r.parent_prop or (f'{r.parent.name}Row' + (f'By{r.name}' if len(same) > 1 else ''))
        for r in t.children:
            same = [x for x in t.children if x.child is r.child and not x.constraint_only]
            r.child_prop = r.child_prop or (f'Get{r.child.name}Rows' + (f'By{r.name}' if len(same) > 1 else ''))


def read(xsd):
    root = ET.parse(xsd).getroot()
    ds = next(e for e in root.findall(f'{XS}element') if e.get(f'{MSDATA}IsDataSet') == 'true')
    tables = [Table(e) for e in ds.findall(f'{XS}complexType/{XS}choice/{XS}element')]
    byname = {t.name: t for t in tables}
    for u in ds.findall(f'{XS}unique'):
        t = byname[xpath_table(u.find(f'{XS}selector').get('xpath'))]
        cols = [t.col(xpath_table(f.get('xpath'))) for f in u.findall(f'{XS}field')]
        t.uniques.append((u.get(f'{MSDATA}ConstraintName') or u.get('name'), cols, u.get(f'{MSDATA}PrimaryKey') == 'true'))
        if u.get(f'{MSDATA}PrimaryKey') == 'true':
            t.key = cols
        if len(cols) == 1:
            cols[0].unique = True
    relations = []
    uniques = {u.get('name'): u for u in ds.findall(f'{XS}unique')}
    for k in ds.findall(f'{XS}keyref'):
        u = uniques[k.get('refer').split(':')[-1]]
        p = byname[xpath_table(u.find(f'{XS}selector').get('xpath'))]
        c = byname[xpath_table(k.find(f'{XS}selector').get('xpath'))]
        relations.append(Relation(k.get('name'), p, [p.col(xpath_table(f.get('xpath'))) for f in u.findall(f'{XS}field')],
                                  c, [c.col(xpath_table(f.get('xpath'))) for f in k.findall(f'{XS}field')], True, k))
    for e in root.iter(f'{MSDATA}Relationship'):
        p, c = byname[e.get(f'{MSDATA}parent')], byname[e.get(f'{MSDATA}child')]
        relations.append(Relation(e.get('name'), p, [p.col(x) for x in e.get(f'{MSDATA}parentkey').split()],
                                  c, [c.col(x) for x in e.get(f'{MSDATA}childkey').split()], False, e))
    for r in relations:
        r.child.parents.append(r)
        r.parent.children.append(r)
    name_relations(tables)
    return ds.get('name'), root.get('targetNamespace'), tables, relations


def slice_members(paths):
    """The (class, member) pairs the source's slices declare; class '' is the DataSet itself."""
    have = set()
    for p in paths:
        cls = ''
        for line in open(os.path.join(ROOT, p), encoding='utf-8-sig'):
            m = re.search(r'partial class (\w+)DataTable\b', line)
            if m:
                cls = m.group(1)
                have.add((cls, 'class-attributes'))
                continue
            if re.search(r'partial class \w+ : global::System.Data.DataSet', line):
                have.add(('', 'class-attributes'))
            m = re.search(r'\b(?:void|DataRow|Type|\w+Row|DataTable|XmlSchema\w*)\s+(\w+)\(', line)
            if m:
                have.add((cls, m.group(1)))
    return have


def block(text, indent):
    pad = ' ' * indent
    return '\n'.join((pad + l) if l else '' for l in text.split('\n'))


def gen(xsd, ns, slices):
    dsname, xmlns, tables, relations = read(os.path.join(ROOT, xsd))
    rels = [r for r in relations if not r.constraint_only]
    have = slice_members(slices)
    out = []

    def member(cls, name, text, indent):
        if (cls, name) not in have:
            out.append(block(text, indent) + '\n')

    def ds_member(name, text):
        member('', name, text, 8)

    # ------------------------------------------------------------------ the DataSet
    out.append(f'namespace {ns} {{\n    \n    \n')
    head = ('/// <summary>\n///Represents a strongly typed in-memory cache of data.\n///</summary>\n'
            '[global::System.Serializable()]\n[global::System.ComponentModel.DesignerCategoryAttribute("code")]\n'
            '[global::System.ComponentModel.ToolboxItem(true)]\n'
            '[global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]\n'
            f'[global::System.Xml.Serialization.XmlRootAttribute("{dsname}")]\n'
            '[global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]')
    if ('', 'class-attributes') not in have:
        out.append(block(head, 4) + '\n')
    out.append(f'    public partial class {dsname} : global::System.Data.DataSet {{\n        \n')
    for t in tables:
        out.append(f'        private {t.name}DataTable table{t.name};\n        \n')
    for r in rels:
        out.append(f'        private global::System.Data.DataRelation relation{r.name};\n        \n')
    out.append('        private global::System.Data.SchemaSerializationMode _schemaSerializationMode = '
               'global::System.Data.SchemaSerializationMode.IncludeSchema;\n        \n')
    ds_member(dsname, f'''{ATTR}
public {dsname}() {{
    this.BeginInit();
    this.InitClass();
    global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
    base.Tables.CollectionChanged += schemaChangedHandler;
    base.Relations.CollectionChanged += schemaChangedHandler;
    this.EndInit();
}}
''')
    adds = ''.join(f'''
        if ((ds.Tables["{t.name}"] != null)) {{
            base.Tables.Add(new {t.name}DataTable(ds.Tables["{t.name}"]));
        }}''' for t in tables)
    ds_member(dsname + '(info)', f'''{ATTR}
protected {dsname}(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
        base(info, context, false) {{
    if ((this.IsBinarySerialized(info, context) == true)) {{
        this.InitVars(false);
        global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
        this.Tables.CollectionChanged += schemaChangedHandler1;
        this.Relations.CollectionChanged += schemaChangedHandler1;
        return;
    }}
    string strSchema = ((string)(info.GetValue("XmlSchema", typeof(string))));
    if ((this.DetermineSchemaSerializationMode(info, context) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {{
        global::System.Data.DataSet ds = new global::System.Data.DataSet();
        ds.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(strSchema)));{adds}
        this.DataSetName = ds.DataSetName;
        this.Prefix = ds.Prefix;
        this.Namespace = ds.Namespace;
        this.Locale = ds.Locale;
        this.CaseSensitive = ds.CaseSensitive;
        this.EnforceConstraints = ds.EnforceConstraints;
        this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
        this.InitVars();
    }}
    else {{
        this.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(strSchema)));
    }}
    this.GetSerializationData(info, context);
    global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
    base.Tables.CollectionChanged += schemaChangedHandler;
    this.Relations.CollectionChanged += schemaChangedHandler;
}}
''')
    for t in tables:
        ds_member(t.name, f'''{ATTR}
[global::System.ComponentModel.Browsable(false)]
[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
public {t.name}DataTable {t.name} {{
    get {{
        return this.table{t.name};
    }}
}}
''')
    ds_member('SchemaSerializationMode', f'''{ATTR}
[global::System.ComponentModel.BrowsableAttribute(true)]
[global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
public override global::System.Data.SchemaSerializationMode SchemaSerializationMode {{
    get {{
        return this._schemaSerializationMode;
    }}
    set {{
        this._schemaSerializationMode = value;
    }}
}}
''')
    ds_member('Tables', f'''{ATTR}
[global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
public new global::System.Data.DataTableCollection Tables {{
    get {{
        return base.Tables;
    }}
}}
''')
    ds_member('Relations', f'''{ATTR}
[global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
public new global::System.Data.DataRelationCollection Relations {{
    get {{
        return base.Relations;
    }}
}}
''')
    ds_member('InitializeDerivedDataSet', f'''{ATTR}
protected override void InitializeDerivedDataSet() {{
    this.BeginInit();
    this.InitClass();
    this.EndInit();
}}
''')
    ds_member('Clone', f'''{ATTR}
public override global::System.Data.DataSet Clone() {{
    {dsname} cln = (({dsname})(base.Clone()));
    cln.InitVars();
    cln.SchemaSerializationMode = this.SchemaSerializationMode;
    return cln;
}}
''')
    ds_member('ShouldSerializeTables', f'''{ATTR}
protected override bool ShouldSerializeTables() {{
    return false;
}}
''')
    ds_member('ShouldSerializeRelations', f'''{ATTR}
protected override bool ShouldSerializeRelations() {{
    return false;
}}
''')
    ds_member('ReadXmlSerializable', f'''{ATTR}
protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {{
    if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {{
        this.Reset();
        global::System.Data.DataSet ds = new global::System.Data.DataSet();
        ds.ReadXml(reader);{adds}
        this.DataSetName = ds.DataSetName;
        this.Prefix = ds.Prefix;
        this.Namespace = ds.Namespace;
        this.Locale = ds.Locale;
        this.CaseSensitive = ds.CaseSensitive;
        this.EnforceConstraints = ds.EnforceConstraints;
        this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
        this.InitVars();
    }}
    else {{
        this.ReadXml(reader);
        this.InitVars();
    }}
}}
''')
    ds_member('GetSchemaSerializable', f'''{ATTR}
protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {{
    global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
    this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
    stream.Position = 0;
    return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
}}
''')
    initvars = ''.join(f'''
    this.table{t.name} = (({t.name}DataTable)(base.Tables["{t.name}"]));
    if ((initTable == true)) {{
        if ((this.table{t.name} != null)) {{
            this.table{t.name}.InitVars();
        }}
    }}''' for t in tables) + ''.join(f'''
    this.relation{r.name} = this.Relations["{r.name}"];''' for r in rels)
    ds_member('InitVars', f'''{ATTR}
internal void InitVars() {{
    this.InitVars(true);
}}
''')
    ds_member('InitVars(bool)', f'''{ATTR}
internal void InitVars(bool initTable) {{{initvars}
}}
''')
    initclass = ''.join(f'''
    this.table{t.name} = new {t.name}DataTable();
    base.Tables.Add(this.table{t.name});''' for t in tables)

    def cols(table, cs):
        return ',\n                '.join(f'this.table{table.name}.{c.name}Column' for c in cs)
    fks = [r for r in relations if r.fk]
    if fks:
        initclass += '\n    global::System.Data.ForeignKeyConstraint fkc;'
    for r in fks:
        initclass += f'''
    fkc = new global::System.Data.ForeignKeyConstraint("{r.name}", new global::System.Data.DataColumn[] {{
                {cols(r.parent, r.pcols)}}}, new global::System.Data.DataColumn[] {{
                {cols(r.child, r.ccols)}}});
    this.table{r.child.name}.Constraints.Add(fkc);
    fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
    fkc.DeleteRule = global::System.Data.Rule.{r.delete};
    fkc.UpdateRule = global::System.Data.Rule.{r.update};'''
    for r in rels:
        initclass += f'''
    this.relation{r.name} = new global::System.Data.DataRelation("{r.name}", new global::System.Data.DataColumn[] {{
                {cols(r.parent, r.pcols)}}}, new global::System.Data.DataColumn[] {{
                {cols(r.child, r.ccols)}}}, false);
    this.Relations.Add(this.relation{r.name});'''
    ds_member('InitClass', f'''{ATTR}
private void InitClass() {{
    this.DataSetName = "{dsname}";
    this.Prefix = "";
    this.Namespace = "{xmlns}";
    this.EnforceConstraints = true;
    this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;{initclass}
}}
''')
    for t in tables:
        ds_member('ShouldSerialize' + t.name, f'''{ATTR}
private bool ShouldSerialize{t.name}() {{
    return false;
}}
''')
    ds_member('SchemaChanged', f'''{ATTR}
private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {{
    if ((e.Action == global::System.ComponentModel.CollectionChangeAction.Remove)) {{
        this.InitVars();
    }}
}}
''')
    ds_member('GetTypedDataSetSchema', f'''{ATTR}
public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedDataSetSchema(global::System.Xml.Schema.XmlSchemaSet xs) {{
    {dsname} ds = new {dsname}();
    global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
    global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
    global::System.Xml.Schema.XmlSchemaAny any = new global::System.Xml.Schema.XmlSchemaAny();
    any.Namespace = ds.Namespace;
    sequence.Items.Add(any);
    type.Particle = sequence;
{SCHEMA_TAIL}''')
    for t in tables:
        out.append(f'        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]\n'
                   f'        public delegate void {t.name}RowChangeEventHandler(object sender, {t.name}RowChangeEvent e);\n        \n')
    for t in tables:
        gen_table(t, dsname, have, out, member)
    for t in tables:
        gen_row(t, have, out, member)
    for t in tables:
        gen_event(t, out)
    out.append('    }\n}\n')
    return ''.join(out)


def gen_table(t, dsname, have, out, member):
    n = t.name

    def tm(name, text):
        member(n, name, text, 12)

    if (n, 'class-attributes') not in have:
        out.append(block('/// <summary>\n///Represents the strongly named DataTable class.\n///</summary>\n'
                         '[global::System.Serializable()]\n'
                         '[global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]', 8) + '\n')
    out.append(f'        public partial class {n}DataTable : global::System.Data.TypedTableBase<{n}Row> {{\n            \n')
    for c in t.columns:
        out.append(f'            private global::System.Data.DataColumn column{c.name};\n            \n')
    tm(n + 'DataTable', f'''{ATTR}
public {n}DataTable() {{
    this.TableName = "{n}";
    this.BeginInit();
    this.InitClass();
    this.EndInit();
}}
''')
    tm(n + 'DataTable(table)', f'''{ATTR}
internal {n}DataTable(global::System.Data.DataTable table) {{
    this.TableName = table.TableName;
    if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {{
        this.CaseSensitive = table.CaseSensitive;
    }}
    if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {{
        this.Locale = table.Locale;
    }}
    if ((table.Namespace != table.DataSet.Namespace)) {{
        this.Namespace = table.Namespace;
    }}
    this.Prefix = table.Prefix;
    this.MinimumCapacity = table.MinimumCapacity;
}}
''')
    tm(n + 'DataTable(info)', f'''{ATTR}
protected {n}DataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
        base(info, context) {{
    this.InitVars();
}}
''')
    for c in t.columns:
        tm(c.name + 'Column', f'''{ATTR}
public global::System.Data.DataColumn {c.name}Column {{
    get {{
        return this.column{c.name};
    }}
}}
''')
    tm('Count', f'''{ATTR}
[global::System.ComponentModel.Browsable(false)]
public int Count {{
    get {{
        return this.Rows.Count;
    }}
}}
''')
    tm('this[]', f'''{ATTR}
public {n}Row this[int index] {{
    get {{
        return (({n}Row)(this.Rows[index]));
    }}
}}
''')
    for ev in ('Changing', 'Changed', 'Deleting', 'Deleted'):
        tm(f'event{ev}', f'''[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
public event {n}RowChangeEventHandler {n}Row{ev};
''')
    tm(f'Add{n}Row(row)', f'''{ATTR}
public void Add{n}Row({n}Row row) {{
    this.Rows.Add(row);
}}
''')
    byparent = {}
    for r in t.parents:
        if not r.constraint_only and len(r.ccols) == 1 and r.ccols[0].name not in byparent:
            byparent[r.ccols[0].name] = r
    params, values, sets = [], [], ''
    for i, c in enumerate(t.columns):
        r = byparent.get(c.name)
        if c.autoinc:
            values.append('null')
        elif r:
            pn = f'parent{r.parent.name}RowBy{r.name}'
            params.append(f'{r.parent.name}Row {pn}')
            values.append('null')
            sets += f'''
    if (({pn} != null)) {{
        columnValuesArray[{i}] = {pn}[{r.parent.columns.index(r.pcols[0])}];
    }}'''
        else:
            params.append(f'{c.type} {c.name}')
            values.append(c.name)
    vals = ',\n                '.join(values)
    tm(f'Add{n}Row', f'''{ATTR}
public {n}Row Add{n}Row({', '.join(params)}) {{
    {n}Row row{n}Row = (({n}Row)(this.NewRow()));
    object[] columnValuesArray = new object[] {{
                {vals}}};{sets}
    row{n}Row.ItemArray = columnValuesArray;
    this.Rows.Add(row{n}Row);
    return row{n}Row;
}}
''')
    if t.key:
        kn = 'And'.join(c.name for c in t.key)
        kp = ', '.join(f'{c.type} {c.name}' for c in t.key)
        kv = ',\n                    '.join(c.name for c in t.key)
        tm(f'FindBy{kn}', f'''{ATTR}
public {n}Row FindBy{kn}({kp}) {{
    return (({n}Row)(this.Rows.Find(new object[] {{
                {kv}}})));
}}
''')
    tm('Clone', f'''{ATTR}
public override global::System.Data.DataTable Clone() {{
    {n}DataTable cln = (({n}DataTable)(base.Clone()));
    cln.InitVars();
    return cln;
}}
''')
    tm('CreateInstance', f'''{ATTR}
protected override global::System.Data.DataTable CreateInstance() {{
    return new {n}DataTable();
}}
''')
    iv = ''.join(f'\n    this.column{c.name} = base.Columns["{c.name}"];' for c in t.columns)
    tm('InitVars', f'''{ATTR}
internal void InitVars() {{{iv}
}}
''')
    ic = ''.join(f'''
    this.column{c.name} = new global::System.Data.DataColumn("{c.name}", typeof({c.type}), null, global::System.Data.MappingType.Element);
    base.Columns.Add(this.column{c.name});''' for c in t.columns)
    for uname, cols, pk in t.uniques:
        cs = ',\n                '.join(f'this.column{c.name}' for c in cols)
        ic += f'''
    this.Constraints.Add(new global::System.Data.UniqueConstraint("{uname}", new global::System.Data.DataColumn[] {{
                {cs}}}, {'true' if pk else 'false'}));'''
    for c in t.columns:
        if c.autoinc:
            ic += f'\n    this.column{c.name}.AutoIncrement = true;'
            ic += f'\n    this.column{c.name}.AutoIncrementSeed = {c.seed or "-1"};'
            ic += f'\n    this.column{c.name}.AutoIncrementStep = {c.step or "-1"};'
        if c.default is not None:
            lit = f'"{c.default}"' if c.type == 'string' else c.default
            ic += f'\n    this.column{c.name}.DefaultValue = (({c.type})({lit}));'
        if not c.nullable:
            ic += f'\n    this.column{c.name}.AllowDBNull = false;'
        if c.readonly:
            ic += f'\n    this.column{c.name}.ReadOnly = true;'
        if c.unique:
            ic += f'\n    this.column{c.name}.Unique = true;'
        if c.maxlength:
            ic += f'\n    this.column{c.name}.MaxLength = {c.maxlength};'
    tm('InitClass', f'''{ATTR}
private void InitClass() {{{ic}
}}
''')
    tm(f'New{n}Row', f'''{ATTR}
public {n}Row New{n}Row() {{
    return (({n}Row)(this.NewRow()));
}}
''')
    tm('NewRowFromBuilder', f'''{ATTR}
protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {{
    return new {n}Row(builder);
}}
''')
    tm('GetRowType', f'''{ATTR}
protected override global::System.Type GetRowType() {{
    return typeof({n}Row);
}}
''')
    for ev, base in (('Changed', 'OnRowChanged'), ('Changing', 'OnRowChanging'), ('Deleted', 'OnRowDeleted'), ('Deleting', 'OnRowDeleting')):
        tm(base, f'''{ATTR}
protected override void {base}(global::System.Data.DataRowChangeEventArgs e) {{
    base.{base}(e);
    if ((this.{n}Row{ev} != null)) {{
        this.{n}Row{ev}(this, new {n}RowChangeEvent((({n}Row)(e.Row)), e.Action));
    }}
}}
''')
    tm(f'Remove{n}Row', f'''{ATTR}
public void Remove{n}Row({n}Row row) {{
    this.Rows.Remove(row);
}}
''')
    tm('GetTypedTableSchema', f'''{ATTR}
public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {{
    global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
    global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
    {dsname} ds = new {dsname}();
    global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
    any1.Namespace = "http://www.w3.org/2001/XMLSchema";
    any1.MinOccurs = new decimal(0);
    any1.MaxOccurs = decimal.MaxValue;
    any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
    sequence.Items.Add(any1);
    global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
    any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
    any2.MinOccurs = new decimal(1);
    any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
    sequence.Items.Add(any2);
    global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
    attribute1.Name = "namespace";
    attribute1.FixedValue = ds.Namespace;
    type.Attributes.Add(attribute1);
    global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
    attribute2.Name = "tableTypeName";
    attribute2.FixedValue = "{n}DataTable";
    type.Attributes.Add(attribute2);
    type.Particle = sequence;
{SCHEMA_TAIL}''')
    out.append('        }\n        \n')


def gen_row(t, have, out, member):
    n = t.name

    def rm(name, text):
        member(n + 'Row', name, text, 12)

    out.append(f'        /// <summary>\n        ///Represents strongly named DataRow class.\n        ///</summary>\n'
               f'        public partial class {n}Row : global::System.Data.DataRow {{\n            \n'
               f'            private {n}DataTable table{n};\n            \n')
    rm(n + 'Row', f'''{ATTR}
internal {n}Row(global::System.Data.DataRowBuilder rb) : 
        base(rb) {{
    this.table{n} = (({n}DataTable)(this.Table));
}}
''')
    for c in t.columns:
        if c.nullable:
            get = f'''try {{
            return (({c.type})(this[this.table{n}.{c.name}Column]));
        }}
        catch (global::System.InvalidCastException e) {{
            throw new global::System.Data.StrongTypingException("The value for column \\'{c.name}\\' in table \\'{n}\\' is DBNull.", e);
        }}'''
        else:
            get = f'return (({c.type})(this[this.table{n}.{c.name}Column]));'
        rm(c.name, f'''{ATTR}
public {c.type} {c.name} {{
    get {{
        {get}
    }}
    set {{
        this[this.table{n}.{c.name}Column] = value;
    }}
}}
''')
    for r in t.parents:
        if r.constraint_only:
            continue
        rm(r.parent_prop, f'''{ATTR}
public {r.parent.name}Row {r.parent_prop} {{
    get {{
        return (({r.parent.name}Row)(this.GetParentRow(this.Table.ParentRelations["{r.name}"])));
    }}
    set {{
        this.SetParentRow(value, this.Table.ParentRelations["{r.name}"]);
    }}
}}
''')
    for c in t.columns:
        if c.nullable:
            rm(f'Is{c.name}Null', f'''{ATTR}
public bool Is{c.name}Null() {{
    return this.IsNull(this.table{n}.{c.name}Column);
}}
''')
            rm(f'Set{c.name}Null', f'''{ATTR}
public void Set{c.name}Null() {{
    this[this.table{n}.{c.name}Column] = global::System.Convert.DBNull;
}}
''')
    for r in t.children:
        if r.constraint_only:
            continue
        rm(r.child_prop, f'''{ATTR}
public {r.child.name}Row[] {r.child_prop}() {{
    if ((this.Table.ChildRelations["{r.name}"] == null)) {{
        return new {r.child.name}Row[0];
    }}
    else {{
        return (({r.child.name}Row[])(base.GetChildRows(this.Table.ChildRelations["{r.name}"])));
    }}
}}
''')
    out.append('        }\n        \n')


def gen_event(t, out):
    n = t.name
    out.append(block(f'''/// <summary>
///Row event argument class
///</summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "17.0.0.0")]
public class {n}RowChangeEvent : global::System.EventArgs {{
    
    private {n}Row eventRow;
    
    private global::System.Data.DataRowAction eventAction;
    
{block(ATTR, 4)}
    public {n}RowChangeEvent({n}Row row, global::System.Data.DataRowAction action) {{
        this.eventRow = row;
        this.eventAction = action;
    }}
    
{block(ATTR, 4)}
    public {n}Row Row {{
        get {{
            return this.eventRow;
        }}
    }}
    
{block(ATTR, 4)}
    public global::System.Data.DataRowAction Action {{
        get {{
            return this.eventAction;
        }}
    }}
}}
''', 8) + '\n')


def main():
    todo = DATASETS if len(sys.argv) < 2 else [d for d in DATASETS if os.path.normpath(d[0]) == os.path.normpath(sys.argv[1])]
    for xsd, ns, outp, slices in todo:
        code = ('//------------------------------------------------------------------------------\n'
                '// <auto-generated>\n'
                '//     This code was generated from ' + os.path.basename(xsd) + ' by build/tools/typeddataset.py,\n'
                '//     in the form of the DataSet designer' + ("; the members that " + ', '.join(os.path.basename(s) for s in slices) + ' holds are left out' if slices else '') + '.\n'
                '// </auto-generated>\n'
                '//------------------------------------------------------------------------------\n\n'
                '#pragma warning disable 1591\n\n' + gen(xsd, ns, slices) + '\n#pragma warning restore 1591\n')
        with open(os.path.join(ROOT, outp), 'w', encoding='utf-8', newline='\r\n') as f:
            f.write(code)
        print('wrote', outp)


if __name__ == '__main__':
    main()
