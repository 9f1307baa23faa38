#!/usr/bin/env python3
"""Build tool (not part of the program): writes the .resx beside each form and user control whose
InitializeComponent reads a ComponentResourceManager, and build/FormResources.props, which embeds
each under the manifest name its class opens. Run from the repository root:

    python3 build/tools/formresx.py

It reads each InitializeComponent (every copy of a class, A.cs and A.2.cs alike), lays the controls
out in rows (a label beside the input it names, dialog buttons at the bottom right, one big control
filling its container), and writes Text, Location, Size, TabIndex, Visible and the like. Texts that
the control names do not tell, and any other value, come from formtexts.txt beside this file.
"""
import base64, collections, os, re, subprocess

ROOT = os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', '..'))
TEXTS = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'formtexts.txt')

# ---------------------------------------------------------------- reading C#

def strip_comments(s):
    out, i, n = [], 0, len(s)
    while i < n:
        c = s[i]
        if s.startswith('//', i):
            j = s.find('\n', i)
            i = n if j < 0 else j
        elif s.startswith('/*', i):
            j = s.find('*/', i + 2)
            j = n if j < 0 else j + 2
            out.append('\n' * s.count('\n', i, j))
            i = j
        elif c == '@' and i + 1 < n and s[i + 1] == '"' or s.startswith('$@"', i) or s.startswith('@$"', i):
            j = s.index('"', i) + 1
            while j < n:
                if s[j] == '"':
                    if j + 1 < n and s[j + 1] == '"':
                        j += 2
                        continue
                    break
                j += 1
            out.append(s[i:j + 1])
            i = j + 1
        elif c in '"\'':
            j = i + 1
            while j < n and s[j] != c and s[j] != '\n':
                j += 2 if s[j] == '\\' else 1
            out.append(s[i:j + 1])
            i = j + 1
        else:
            out.append(c)
            i += 1
    return re.sub(r'(?m)^[ \t]*#.*$', '', ''.join(out))


def block_end(s, i):
    """s[i] is '{'; returns the index after the matching '}' (strings are kept, comments are gone)."""
    depth, j, n = 0, i, len(s)
    while j < n:
        c = s[j]
        if c in '"\'':
            k = j + 1
            while k < n and s[k] != c:
                k += 2 if s[k] == '\\' and s[j - 1] != '@' else 1
            j = k
        elif c == '{':
            depth += 1
        elif c == '}':
            depth -= 1
            if depth == 0:
                return j + 1
        j += 1
    return n


def statements(body):
    out, cur, depth, i, n = [], [], 0, 0, len(body)
    while i < n:
        c = body[i]
        if c in '"\'':
            k = i + 1
            while k < n and body[k] != c:
                k += 2 if body[k] == '\\' else 1
            cur.append(body[i:k + 1])
            i = k + 1
            continue
        if c in '([':
            depth += 1
        elif c in ')]':
            depth -= 1
        elif c == '{' and depth > 0:
            depth += 1
        elif c == '}' and depth > 0:
            depth -= 1
        if depth == 0 and c in ';{}':
            st = ' '.join(''.join(cur).split())
            if st:
                out.append(st)
            cur = []
        else:
            cur.append(c)
        i += 1
    return out


def split_args(s):
    out, cur, depth = [], [], 0
    for c in s:
        if c in '([{':
            depth += 1
        elif c in ')]}':
            depth -= 1
        if c == ',' and depth == 0:
            out.append(''.join(cur).strip())
            cur = []
        else:
            cur.append(c)
    if ''.join(cur).strip():
        out.append(''.join(cur).strip())
    return out


def short(t):
    t = re.sub(r'<.*', '', t.strip())
    return t.split('.')[-1]

# ---------------------------------------------------------------- kinds of controls

KINDS = {
    'Label': 'label', 'LinkLabel': 'label', 'CustomLabel': 'label',
    'Button': 'button', 'CheckBox': 'check', 'RadioButton': 'check',
    'TextBox': 'text', 'MaskedTextBox': 'text', 'NumericTextBox': 'text', 'NumEdit': 'text',
    'ComboBox': 'combo', 'EnumComboBox': 'combo', 'BoolComboBox': 'combo', 'ExpandoComboBox': 'combo',
    'ComboBoxTree': 'combo', 'NumericUpDown': 'num', 'PercentUpDown': 'num', 'DateTimePicker': 'text',
    'ListBox': 'list', 'CheckedListBox': 'list', 'TreeView': 'tree', 'TreeControl': 'tree', 'ListView': 'tree',
    'DataGridView': 'grid', 'RichTextBox': 'rich', 'SyntaxHighlightingTextBox': 'rich', 'WebBrowser': 'web',
    'PropertyGrid': 'tree', 'PictureBox': 'picture', 'ProgressBar': 'progress', 'TrackBar': 'track',
    'Chart': 'chart', 'ZedGraphControl': 'chart',
    'Panel': 'panel', 'FlowLayoutPanel': 'flow', 'TableLayoutPanel': 'table', 'GroupBox': 'group',
    'SplitterPanel': 'panel', 'ToolStripContentPanel': 'panel', 'ToolStripPanel': 'strippanel',
    'TabControl': 'tabs', 'TabPage': 'page', 'SplitContainer': 'split', 'ToolStripContainer': 'stripbox',
    'WizardControl': 'wizard', 'WizardPage': 'page', 'TabbedGroups': 'big',
    'ToolStrip': 'strip', 'MenuStrip': 'strip', 'StatusStrip': 'strip', 'StatusBarControl': 'strip',
    'ContextMenuStrip': 'menu', 'ContextMenu': 'menu',
    'ToolStripMenuItem': 'item', 'ToolStripButton': 'item', 'ToolStripSeparator': 'sep', 'ToolStripLabel': 'item',
    'ToolStripComboBox': 'sep', 'ToolStripDropDownButton': 'item', 'ToolStripStatusLabel': 'item',
    'ToolStripSplitButton': 'item', 'ToolStripTextBox': 'sep', 'ToolStripProgressBar': 'sep',
    'HeurekaToolStripSearchBox': 'sep', 'ToolStripItem': 'item', 'MenuItem': 'item', 'StatusPanel': 'item',
    'DataGridViewTextBoxColumn': 'column', 'DataGridViewComboBoxColumn': 'column',
    'DataGridViewCheckBoxColumn': 'column', 'DataGridViewButtonColumn': 'column', 'DataGridViewColumn': 'column',
    'DataGridViewImageColumn': 'column', 'DataGridViewLinkColumn': 'column', 'ColumnHeader': 'header',
    'Form': 'form', 'UserControl': 'usercontrol', 'Control': 'usercontrol', 'ContainerControl': 'usercontrol',
    'DotNetMagicForm': 'form', 'HeurekaForm': 'form',
}
COMPONENTS = {'ToolTip', 'ErrorProvider', 'ImageList', 'OpenFileDialog', 'SaveFileDialog', 'FolderBrowserDialog',
              'Timer', 'BackgroundWorker', 'BindingSource', 'Container', 'ColorDialog', 'FontDialog',
              'PrintDocument', 'HelpProvider', 'NotifyIcon', 'DockingManager'}
SMALL = {'label', 'button', 'check', 'text', 'combo', 'num', 'picture', 'progress', 'track'}
INPUTS = {'text', 'combo', 'num', 'track', 'progress'}
BIG = {'list', 'tree', 'grid', 'rich', 'web', 'chart', 'panel', 'flow', 'table', 'group', 'tabs', 'split',
       'stripbox', 'wizard', 'big', 'usercontrol', 'page'}
DEFSIZE = {'text': (200, 20), 'combo': (200, 21), 'num': (80, 20), 'picture': (32, 32), 'progress': (300, 23),
           'track': (200, 45), 'list': (250, 120), 'tree': (300, 200), 'grid': (500, 200), 'rich': (400, 150),
           'web': (500, 300), 'chart': (450, 300), 'big': (600, 400), 'usercontrol': (300, 150)}

BASES = {}      # class name -> base class name, over the whole program
CLASSES = {}    # logical name -> Model, and short name -> [Model]


def scan_bases():
    for d in sorted(os.listdir(ROOT)):
        if not (os.path.isdir(os.path.join(ROOT, d, 'src')) or d == 'stubs') or not os.path.isdir(os.path.join(ROOT, d)):
            continue
        for dp, _, fs in os.walk(os.path.join(ROOT, d)):
            for f in fs:
                if f.endswith('.cs'):
                    src = open(os.path.join(dp, f), encoding='utf-8-sig', errors='replace').read()
                    for m in re.finditer(r'\bclass\s+(\w+)\s*(?:<[^>{]*>)?\s*:\s*([\w.]+)', src):
                        BASES.setdefault(m.group(1), short(m.group(2)))


def kind_of(t):
    t, seen = short(t), set()
    while t and t not in seen:
        if t in COMPONENTS:
            return 'component'
        if t in KINDS:
            return KINDS[t]
        seen.add(t)
        t = BASES.get(t)
    return 'usercontrol'

# ---------------------------------------------------------------- the model of one class


class Obj:
    def __init__(self, name, type_, order):
        self.name, self.type, self.order = name, short(type_), order
        self.kind = kind_of(type_) if name != '$this' else None
        self.key = None
        self.parent = None
        self.children = []      # controls, in Controls.Add order
        self.items = []         # tool strip items, menu items, grid columns
        self.code = {}          # properties the code sets
        self.res = {}           # resource values: prop -> (type, value)
        self.text = None


class Model:
    def __init__(self, logical, files):
        self.logical, self.files = logical, files
        self.objs = collections.OrderedDict()
        self.root = Obj('$this', 'Form', -1)
        self.objs['$this'] = self.root
        self.extra = {}         # keys read with GetString/GetObject: key -> cast type
        self.items_keys = collections.OrderedDict()
        self.cls = logical.split('.')[-1]
        self.other_code = ''
        self.variants = []

    def get(self, name, type_='Panel'):
        if name not in self.objs:
            self.objs[name] = Obj(name, type_, len(self.objs))
        return self.objs[name]

    def resolve(self, expr):
        e = re.sub(r'\(\s*\(?\s*[\w.]+(?:<[\w.,\s]*>)?\s*\)?\s*\)\s*(?=[\w(])', '', expr.strip())
        while e.startswith('(') and e.endswith(')'):
            e = e[1:-1].strip()
        if e in ('this', 'base'):
            return self.root, []
        if e.startswith('this.') or e.startswith('base.'):
            e = e[5:]
        parts = [p.strip() for p in e.split('.')]
        if parts[0] in self.objs and parts[0] != '$this':
            return self.objs[parts[0]], parts[1:]
        return self.root, parts

    def sub(self, obj, path):
        """The object named by obj.path (a SplitContainer's Panel1, a wizard's HeaderPanel)."""
        if not path:
            return obj
        name = obj.name + '.' + '.'.join(path)
        last = path[-1]
        t = 'SplitterPanel' if last in ('Panel1', 'Panel2') else 'ToolStripContentPanel' if last == 'ContentPanel' \
            else 'ToolStripPanel' if last.endswith('ToolStripPanel') else 'Panel'
        o = self.get(name, t)
        if o.parent is None and obj.kind in ('split', 'stripbox', 'wizard'):
            o.parent = obj
            obj.children.append(o)
        return o


def class_info(src):
    ns = re.search(r'\bnamespace\s+([\w.]+)', src)
    return ns.group(1) if ns else ''


def parse_file(path):
    raw = open(path, encoding='utf-8-sig', errors='replace').read()
    src = strip_comments(raw)
    out = []
    for m in re.finditer(r'(\w+)\s*=\s*\(?\s*new\s+(?:[\w.]*\.)?(\w*ComponentResourceManager)\s*\(\s*typeof\s*\(\s*([\w.<>]+)\s*\)'
                         r'\s*(?:,\s*"(\w+)")?', src):
        var, tname, alias = m.group(1), m.group(3), m.group(4)
        ns = class_info(src)
        tname = re.sub(r'<.*', '', tname)
        if '.' in tname and tname.split('.')[0] == ns.split('.')[0]:
            logical = tname
        else:
            logical = ns + '.' + tname
        if alias:
            logical = logical.rsplit('.', 1)[0] + '.' + alias
        # the method around it
        start = src.rfind('InitializeComponent', 0, m.start())
        body_start = src.find('{', start) if start >= 0 else -1
        if start < 0 or block_end(src, body_start) < m.start():
            ms = [x for x in re.finditer(r'\)\s*\{', src[:m.start()])]
            body_start = ms[-1].end() - 1 if ms else -1
        body = src[body_start + 1:block_end(src, body_start) - 1] if body_start >= 0 else ''
        out.append((logical, var, body, src))
    return out


VALUES = {'Size', 'SizeF', 'Point', 'PointF', 'Padding', 'Font', 'Rectangle', 'Color', 'decimal', 'int', 'string',
          'object', 'DateTime'}


def read_model(model, var, body, src):
    """Reads one InitializeComponent into the model; ops keeps its steps in order (for a preview)."""
    model.other_code += src
    ops = []
    model.variants.append(ops)
    for st in statements(body):
        m = re.match(r'^(?:this\.)?(\w+) = new ([\w.]+)\s*(?:<[^>]*>)?\s*\((.*)\)$', st)
        if m and m.group(1) != 'components' and short(m.group(2)) not in VALUES:
            o = model.get(m.group(1), m.group(2))
            if o.type != short(m.group(2)) and o.type in ('Panel',):
                o.type, o.kind = short(m.group(2)), kind_of(m.group(2))
            ops.append(('new', o.name))
            continue
        m = re.match(r'^(?:(.+)\.)?(SuspendLayout|ResumeLayout|PerformLayout)\((.*)\)$', st)
        if m:
            o, path = model.resolve(m.group(1) or 'this')
            ops.append((m.group(2), model.sub(o, path).name))
            continue
        m = re.match(r'^' + var + r'\.ApplyResources\((.+), "([^"]*)"\)$', st)
        if m:
            o, path = model.resolve(m.group(1))
            o = model.sub(o, path)
            o.key = m.group(2)
            ops.append(('res', o.name, o.key))
            continue
        m = re.match(r'^(?:(.+)\.)?(Controls|TabPages|WizardPages)\.(Add|AddRange)\((.*)\)$', st)
        if m:
            p, path = model.resolve(m.group(1) or 'this')
            p = model.sub(p, path)
            args = split_args(m.group(4))
            if m.group(3) == 'AddRange':
                inner = re.search(r'\{(.*)\}', m.group(4))
                args = split_args(inner.group(1)) if inner else []
            else:
                args = args[:1]
            for a in args:
                c, cp = model.resolve(a)
                if c is model.root or cp:
                    continue
                if c.parent is not None and c in c.parent.children:
                    c.parent.children.remove(c)
                c.parent = p
                p.children.append(c)
                ops.append(('add', p.name, c.name))
            continue
        m = re.match(r'^(?:(.+)\.)?(Items|DropDownItems|MenuItems|Columns|Panels)\.(Add|AddRange)\((.*)\)$', st)
        if m:
            p, path = model.resolve(m.group(1) or 'this')
            p = model.sub(p, path)
            inner = re.search(r'\{(.*)\}', m.group(4))
            args = split_args(inner.group(1)) if inner and m.group(3) == 'AddRange' else split_args(m.group(4))[:1]
            for a in args:
                c, cp = model.resolve(a)
                if c is model.root or cp or c in p.items:
                    continue
                c.parent = p
                p.items.append(c)
                ops.append(('item', p.name, c.name))
            continue
        m = re.match(r'^(\w+) = (.+)$', st)
        if m and m.group(1) not in model.objs:
            model.root.code[m.group(1)] = m.group(2)
            ops.append(('prop', '$this', m.group(1), m.group(2)))
            continue
        m = re.match(r'^(.+?)\.(\w+) = (.+)$', st)
        if m and var + '.' not in m.group(1):
            o, path = model.resolve(m.group(1))
            if not path:
                o.code[m.group(2)] = m.group(3)
                ops.append(('prop', o.name, m.group(2), m.group(3)))
            elif o is model.root and len(path) == 1:
                o.code[m.group(2)] = m.group(3)
                ops.append(('prop', '$this', m.group(2), m.group(3)))
    # keys read one by one
    for m in re.finditer(r'(?:\(\s*\(?([\w.<>]+)\)?\s*\(\s*)?\b' + var + r'\.(GetString|GetObject)\("([^"]*)"\)', body):
        model.extra[m.group(3)] = 'String' if m.group(2) == 'GetString' else short(m.group(1) or 'Object')
    for m in re.finditer(r'\b' + var + r'\.(GetString|GetObject)\("([^"]*)"\)', src):
        model.extra.setdefault(m.group(2), 'String' if m.group(1) == 'GetString' else 'Object')
    for m in re.finditer(r'\(\s*\(?\s*([\w.<>]+)\s*\)?\s*\(\s*' + var + r'\.GetObject\("([^"]*)"\)', src):
        model.extra[m.group(2)] = short(m.group(1)) if '<' not in m.group(1) else m.group(1)


def root_kind(model):
    return 'form' if kind_of(BASES.get(model.cls, 'Form')) == 'form' else 'usercontrol'


# ---------------------------------------------------------------- texts

GENERIC = re.compile(r'^_?(label|button|checkbox|radiobutton|groupbox|tabpage|linklabel|toolstrip\w*|columnheader|'
                     r'datagridview\w*column|column|menuitem|panel|picturebox|textbox|combobox|numericupdown|'
                     r'listbox|tabcontrol|splitcontainer|statuspanel|wizardpage|richtextbox)\d*$', re.I)
AFFIX = ['NumberEdit', 'NumericEdit', 'NumEdit', 'EnumComboBox', 'EnumCombo', 'Enum', 'DateTimePicker', 'DatePicker',
         'Picker', 'Numeric', 'Edit', 'DataGridView', 'ToolStripMenuItem', 'ToolStripButton', 'ToolStripLabel', 'ToolStripDropDownButton', 'ToolStripStatusLabel',
         'ToolStripComboBox', 'ToolStripSeparator', 'ToolStripItem', 'ContextMenuStrip', 'MenuItem', 'TabPage',
         'WizardPage', 'wizardPage', 'groupBox', 'radioButton', 'checkBox', 'textBox', 'comboBox', 'Textbox',
         'GroupBox', 'RadioButton', 'CheckBox', 'Checkbox', 'ComboBox', 'Combobox', 'TextBox', 'Textbox',
         'LinkLabel', 'NumericUpDown', 'UpDown', 'ListBox', 'Label', 'Button', 'Column', 'Page', 'Group', 'Radio',
         'Check', 'Combo', 'Text', 'Btn', 'Lbl', 'Col', 'Item', 'Grp', 'Txt', 'Box', 'Rb', 'Cb', 'Tb', 'Chk', 'Lb',
         'Menu', 'Control', 'Ctrl', 'Tab']
PREFIX = ['grpBox', 'groupBox', 'numEdit', 'enumComboBox', 'label', 'button', 'checkBox', 'radioButton', 'textBox', 'comboBox', 'tabPage', 'panel',
          'numericUpDown', 'linkLabel', 'lbl', 'btn', 'txt', 'tb', 'cmb', 'cbo', 'cb', 'chk', 'chb', 'rb', 'rdo', 'rad', 'grp', 'gb', 'pnl', 'tp',
          'num', 'nud', 'dtp', 'lnk', 'tsmi', 'tsb', 'mnu', 'mitm', 'col', 'lv', 'lvw', 'dgv', 'lst', 'cbx']
WORDS = {'ok': 'OK', 'db': 'database', 'dbs': 'databases', 'id': 'ID', 'gis': 'GIS', 'lp': 'LP', 'csv': 'CSV',
         'xml': 'XML', 'sql': 'SQL', 'ampl': 'AMPL', 'knn': 'kNN', 'ipak': 'IPAK', 'fmpp': 'FMPP', 'tu': 'TU',
         'tus': 'TUs', 'sks': 'SKS', 'nfi': 'NFI', 'pdf': 'PDF', 'url': 'URL', 'dbh': 'DBH', 'si': 'SI',
         'ncu': 'NCU', 'ncus': 'NCUs', 'uc': '', 'ha': 'ha', 'gps': 'GPS', 'mcda': 'MCDA', 'ahp': 'AHP', 'lst': 'list',
         'max': 'max', 'min': 'min', 'nr': 'number', 'num': 'number', 'no': 'No', 'yes': 'Yes', 'cnt': 'count',
         'desc': 'description', 'prop': 'property', 'props': 'properties', 'gen': 'generate', 'sel': 'selected',
         'param': 'parameter', 'params': 'parameters', 'dir': 'folder', 'del': 'delete', 'pct': 'percent',
         'coeff': 'coefficient', 'coeffs': 'coefficients', 'tmp': 'temporary', 'info': 'information',
         'heureka': '', 'sha': '', 'treelist': 'tree list', 'planwisereport': 'plan report', 'aggreate': 'aggregate'}
DIALOG_BUTTONS = {'ok', 'cancel', 'close', 'apply', 'help', 'yes', 'no', 'finish', 'next', 'back', 'previous',
                  'abort', 'retry', 'ignore', 'done', 'accept', 'okay', 'quit', 'exit', 'save', 'import', 'run',
                  'send', 'start', 'continue', 'select'}


def stem(name):
    n = re.sub(r'^(m_|_+)', '', name)
    for p in PREFIX:
        if n.startswith(p) and len(n) > len(p) and (n[len(p)].isupper() or n[len(p)] == '_'):
            n = n[len(p):].lstrip('_')
            break
    n = re.sub(r'\d+$', '', n)
    changed = True
    while changed:
        changed = False
        for a in AFFIX:
            if n.endswith(a) and len(n) > len(a):
                n, changed = n[:-len(a)], True
                break
    n = re.sub(r'\d+$', '', n)
    return n if n[1:2].isupper() else n[:1].lower() + n[1:]


def words(s):
    ws = re.findall(r'[A-Z]+(?![a-z])|[A-Z]?[a-z]+|\d+', s)
    out = []
    for w in ws:
        lw = w.lower()
        r = WORDS.get(lw, w if w.isupper() and len(w) > 1 else lw)
        if r:
            out.append(r)
    t = ' '.join(out).strip()
    return t[:1].upper() + t[1:]


def is_generic(name):
    return bool(GENERIC.match(name)) or not stem(name)

# ---------------------------------------------------------------- layout

def text_w(s):
    longest = max((len(x) for x in s.split('\n')), default=0)
    return int(longest * 6.6 + 6)


class Layout:
    def __init__(self, model, overrides):
        self.m, self.ov = model, overrides
        self.serves = {}
        self.last_rows = []

    def setres(self, o, prop, typ, value):
        o.res[prop] = (typ, value)

    def ov_val(self, o, prop):
        if o.key is None:
            return None
        return self.ov.get(o.key + '.' + prop)

    def textof(self, o):
        v = self.ov_val(o, 'Text') or self.ov_val(o, 'HeaderText')
        if v is not None:
            return v
        return o.text or ''

    def dock_code(self, o):
        d = o.code.get('Dock', '')
        return d.split('.')[-1] if d else None

    def controls(self, c):
        return [k for k in c.children if k.kind not in ('component', 'menu', 'item', 'sep', 'column', 'header')]

    def size_small(self, o):
        k = o.kind
        t = self.textof(o)
        ov = self.ov_val(o, 'Size')
        if ov:
            w, h = [int(x) for x in ov.split(',')]
            return w, h
        if k == 'label':
            if len(t) > 70 or '\n' in t:
                w = min(text_w(t), 520)
                lines = sum(max(1, -(-len(x) * 7 // (w - 6))) for x in t.split('\n'))
                o.res['AutoSize'] = ('Boolean', 'False')
                return w, lines * 17 + 4
            o.res['AutoSize'] = ('Boolean', 'True')
            return text_w(t), 17
        if k == 'button':
            return max(75, text_w(t) + 14), 23
        if k == 'check':
            o.res['AutoSize'] = ('Boolean', 'True')
            return text_w(t) + 24, 24 if o.type == 'RadioButton' else 18
        if k == 'text' and (self.ov_val(o, 'Multiline') == 'True' or o.code.get('Multiline') == 'true' or
                            o.res.get('Multiline', ('', ''))[1] == 'True'):
            return 360, 80
        if k == 'text' and o.type in ('NumEdit', 'NumericTextBox'):
            return 100, 20
        return DEFSIZE.get(k, (100, 23))

    def natural(self, o):
        """Lays out o's children and returns o's own size."""
        k = o.kind
        ov = self.ov_val(o, 'Size')
        if k in SMALL:
            return self.size_small(o)
        if k == 'usercontrol' and not self.controls(o):
            sub = find_model(o.type)
            if sub is not None and sub is not self.m:
                s = sub_size(sub)
                if s:
                    return s
            if ov:
                return tuple(int(x) for x in ov.split(','))
            return DEFSIZE['usercontrol']
        if k in ('list', 'tree', 'grid', 'rich', 'web', 'chart', 'big') and not self.controls(o):
            if ov:
                return tuple(int(x) for x in ov.split(','))
            if k == 'grid' and o.items:
                w = min(45 + sum(max(100, text_w(self.textof(c)) + 10) for c in o.items), 600)
                return max(w, 300), 200
            if k == 'tree' and o.type == 'ListView' and o.items:
                return min(sum(125 for _ in o.items) + 20, 600), 200
            return DEFSIZE[k]
        if k == 'tabs':
            pages = self.controls(o)
            sizes = [self.content(p) for p in pages] or [(300, 200)]
            W, H = max(s[0] for s in sizes), max(s[1] for s in sizes)
            for p in pages:
                self.place(p, (4, 22), (W, H))
            return W + 8, H + 26
        if k == 'split':
            panels = [c for c in o.children if c.name.endswith('.Panel1') or c.name.endswith('.Panel2')]
            vertical = 'Horizontal' not in o.code.get('Orientation', '') and self.ov_val(o, 'Orientation') != 'Horizontal'
            sizes = [self.content(p) for p in panels]
            if len(sizes) < 2:
                sizes += [(150, 150)] * (2 - len(sizes))
            (w1, h1), (w2, h2) = sizes[0], sizes[1]
            if 'FixedPanel' not in o.code:
                self.setres(o, 'FixedPanel', 'FixedPanel', 'Panel1')
            if vertical:
                if 'SplitterDistance' not in o.code:
                    self.setres(o, 'SplitterDistance', 'Int32', str(w1))
                return w1 + w2 + 4, max(h1, h2)
            if 'SplitterDistance' not in o.code:
                self.setres(o, 'SplitterDistance', 'Int32', str(h1))
            return max(w1, w2), h1 + h2 + 4
        if k == 'wizard':
            pages = self.controls(o)
            sizes = [self.content(p) for p in pages if not p.name.startswith(o.name + '.')] or [(400, 250)]
            W, H = max(500, max(s[0] for s in sizes)), max(250, max(s[1] for s in sizes))
            for p in pages:
                if not p.name.startswith(o.name + '.'):
                    self.place(p, (0, 60), (W, H))
            return W, H + 110
        if k == 'group':
            w, h = self.content(o, (8, 22))
            return max(w, text_w(self.textof(o)) + 20), h
        if k == 'stripbox' and self.is_strip_row(o):
            return 200, 25
        if k == 'stripbox':
            w, h = 0, 0
            for c in o.children:
                cw, ch = self.content(c)
                w, h = max(w, cw), h + ch
            return max(w, 300), max(h, 150)
        return self.content(o)

    def place(self, o, loc, size):
        if o.key is None:
            return
        if 'Location' not in o.code:
            self.setres(o, 'Location', 'Point', '%d, %d' % loc)
        if 'Size' not in o.code and not (o.res.get('AutoSize', ('', ''))[1] == 'True'):
            self.setres(o, 'Size', 'Size', '%d, %d' % size)
        o.placed = (loc, size)

    def content(self, c, pad=(6, 6)):
        """Lays out the controls of container c: docked ones on their edges, one big control alone
        fills what is left, the others in rows, dialog buttons at the bottom right; returns c's size."""
        kids = self.controls(c)
        left, top = pad
        right = bottom = 8 if c.kind == 'group' else 6
        if c.kind in ('panel', 'page', 'flow', 'table', 'strippanel') and c is not self.m.root:
            left, top, right, bottom = 3, 3, 3, 3
        if c.kind in ('flow', 'table') or (c.kind == 'panel' and kids and c.parent and self.is_button_bar(c)):
            return self.bar(c, kids)
        if not kids:
            if c.kind in ('panel', 'page', 'group', 'usercontrol') and \
                    re.search(r'\b' + re.escape(c.name) + r'\.Controls\.(Add|Clear)', self.m.other_code):
                return 420, 300
            return (200, 100) if c is not self.m.root else (300, 150)
        edge = {}
        for k in kids:
            d = self.dock_code(k)
            if k.kind == 'strip':
                d = d or ('Bottom' if self.is_bottom_strip(k) else 'Top')
            elif not d and k.kind == 'stripbox' and self.is_strip_row(k):
                d = 'Top'
                self.setres(k, 'Dock', 'DockStyle', 'Top')
            elif not d and k.kind in ('panel', 'flow', 'table') and len(kids) > 1 and self.is_button_bar(k):
                d = 'Bottom'
                self.setres(k, 'Dock', 'DockStyle', 'Bottom')
            if d:
                edge[k] = d
        flow = [k for k in kids if k not in edge]
        fill = [k for k in edge if edge[k] == 'Fill']
        if fill and flow:
            # the code docks one control Fill: the others dock to the top, in creation order
            for k in flow:
                edge[k] = 'Top'
                self.setres(k, 'Dock', 'DockStyle', 'Top')
            flow = []
        buttons = [k for k in flow if k.kind == 'button' and self.is_dialog_button(k, c)] if len(flow) > 1 else []
        rest = [k for k in flow if k not in buttons]
        if len(rest) == 1 and not buttons and rest[0].kind in BIG and \
                all(c.children.index(rest[0]) < c.children.index(k) for k in edge):
            edge[rest[0]] = 'Fill'
            self.setres(rest[0], 'Dock', 'DockStyle', 'Fill')
            rest = []
        # edges, in the order the docking lays them out (the last added first)
        tops = bottoms = lefts = rights = 0
        fill_w = fill_h = 0
        for k in sorted(edge, key=lambda x: -c.children.index(x)):
            w, h = self.strip_size(k) if k.kind == 'strip' else self.natural(k)
            d = edge[k]
            self.place(k, (0, 0), (w, h))
            if d == 'Top':
                tops += h
                fill_w = max(fill_w, w)
            elif d == 'Bottom':
                bottoms += h
                fill_w = max(fill_w, w)
            elif d == 'Left':
                lefts += w
                fill_h = max(fill_h, h)
            elif d == 'Right':
                rights += w
                fill_h = max(fill_h, h)
            else:
                fill_w, fill_h = max(fill_w, w), max(fill_h, h)
        x0, y0 = lefts + left, tops + top
        W, H = self.rows_layout(c, rest, buttons, x0, y0, right, bottom)
        W = max(W + rights, fill_w + lefts + rights, 120)
        H = max(H, fill_h + tops) + bottoms
        for k in edge:
            if k.kind == 'strip' or edge[k] in ('Top', 'Bottom'):
                k.res['Size'] = ('Size', '%d, %d' % (W, self.natural(k)[1] if k.kind != 'strip' else self.strip_h(k)))
                if getattr(k, 'bar_w', None) and W > k.bar_w:
                    for b in self.controls(k):
                        (bx, by), _ = b.placed
                        self.place(b, (bx + W - k.bar_w, by), b.placed[1])
                    k.bar_w = W
            if k.type == 'StatusBarControl':
                self.setres(k, 'Dock', 'DockStyle', 'Bottom')
        if c is not self.m.root and c.kind in ('panel', 'page') and c.type != 'WizardPage' and (W > 980 or H > 660):
            self.setres(c, 'AutoScroll', 'Boolean', 'True')
        ordered = [k for r in self.last_rows for k in r] + sorted(buttons, key=self.button_rank) + \
            sorted(edge, key=lambda x: x.order)
        self.tabindex(ordered)
        return W, max(H, 40 if c.kind == 'group' else 20)

    def rows_layout(self, c, rest, buttons, x0, y0, right, bottom):
        rows = self.rows(rest) if rest else []
        # big controls side by side while they fit, lists and trees first
        merged = []
        spec = ('@rows ' + c.name) in self.ov
        for r in rows:
            if merged and not spec and len(r) == 1 and r[0].kind in BIG and all(k.kind in BIG for k in merged[-1]) and \
                    sum(self.natural(k)[0] for k in merged[-1]) + self.natural(r[0])[0] <= 820 and \
                    r[0].kind not in ('tabs', 'split', 'wizard') and \
                    all(k.kind not in ('tabs', 'split', 'wizard') for k in merged[-1]):
                merged[-1] = sorted(merged[-1] + r, key=lambda k: k.kind not in ('list', 'tree'))
            else:
                merged.append(list(r))
        rows = merged
        self.last_rows = rows
        lab_w = 0
        for r in rows:
            if len(r) > 1 and r[0].kind == 'label' and r[0].res.get('AutoSize', ('', 'True'))[1] == 'True':
                lab_w = max(lab_w, min(self.natural(r[0])[0], 260))
        maxh = 620 if c is self.m.root else 540
        W, y, xcol, col_w = 0, y0, x0, 0
        placed, wrapped = [], False
        for r in rows:
            sizes = [self.natural(k) for k in r]
            rh = max(s[1] for s in sizes)
            aligned = lab_w and len(r) > 1 and r[0].kind == 'label' and sizes[0][0] <= 260
            rw = (lab_w + 6 + sum(s[0] + 6 for s in sizes[1:]) - 6) if aligned else sum(s[0] + 6 for s in sizes) - 6
            if y + rh > maxh and y > y0 + 40:
                xcol, y, col_w = xcol + col_w + 12, y0, 0
                wrapped = True
            if len(r) > 1 and all(k.kind in BIG for k in r):
                sizes = [(sz[0], rh) for sz in sizes]
            x = xcol
            for i, (k, sz) in enumerate(zip(r, sizes)):
                dy = (rh - sz[1]) // 2 if k.kind in ('label', 'check') and rh <= 30 else \
                    (3 if k.kind == 'label' and len(r) > 1 else 0)
                self.place(k, (x, y + dy), sz)
                x = xcol + lab_w + 6 if i == 0 and aligned else x + sz[0] + 6
            col_w = max(col_w, rw)
            placed.append((r, y, rh))
            W = max(W, xcol + rw + right)
            y += rh + 6
        H = max((py + ph for _, py, ph in placed), default=y0) + bottom
        if buttons:
            bs = sorted(buttons, key=self.button_rank)
            bw = sum(self.natural(b)[0] + 6 for b in bs) - 6
            W = max(W, bw + x0 + right, 200)
            by, x = H + 6, W - right - bw
            for b in bs:
                sz = self.natural(b)
                self.place(b, (x, by), sz)
                self.setres(b, 'Anchor', 'AnchorStyles', 'Bottom, Right')
                x += sz[0] + 6
            H = by + 23 + 10
        # the lowest row of big controls grows with its container
        if placed and not wrapped and not (c is self.m.root and (W > 1000 or H > 700)):
            r, py, ph = placed[-1]
            if all(k.kind in BIG and k.key and 'Anchor' not in k.code for k in r):
                for k in r:
                    self.setres(k, 'Anchor', 'AnchorStyles', 'Top, Bottom, Left' + (', Right' if k is r[-1] else ''))
                k = r[-1]
                if W - right > k.placed[0][0] + k.placed[1][0]:
                    self.place(k, k.placed[0], (W - right - k.placed[0][0], k.placed[1][1]))
        return W, H

    def bar(self, c, kids):
        """A panel of buttons (or a flow or table panel): its controls in rows of at most 560 pixels,
        right-aligned in a panel of buttons."""
        ks = sorted(kids, key=self.button_rank) if all(k.kind == 'button' for k in kids) else \
            sorted(kids, key=lambda k: k.order)
        rows, cur, w = [], [], 6
        for k in ks:
            sz = self.natural(k)
            if cur and w + sz[0] + 6 > 560:
                rows.append(cur)
                cur, w = [], 6
            cur.append((k, sz))
            w += sz[0] + 6
        if cur:
            rows.append(cur)
        W = max([sum(sz[0] + 6 for _, sz in r) + 6 for r in rows] or [40])
        y = 6
        for r in rows:
            x = W - sum(sz[0] + 6 for _, sz in r) if c.kind == 'panel' else 6
            for k, sz in r:
                self.place(k, (x, y), sz)
                if c.kind == 'panel':
                    self.setres(k, 'Anchor', 'AnchorStyles', 'Top, Right')
                x += sz[0] + 6
            y += max(sz[1] for _, sz in r) + 6
        c.bar_w = W
        self.last_rows = [ks]
        self.tabindex(ks)
        return W, y + 6

    def is_button_bar(self, k):
        ks = self.controls(k)
        return bool(ks) and all(x.kind == 'button' for x in ks) and not self.dock_code(k)

    def is_strip_row(self, k):
        """A tool strip container with nothing in its content panel holds a row of tool strips."""
        content = [c for c in k.children if c.name.endswith('.ContentPanel')]
        return not any(self.controls(c) for c in content)

    def strip_size(self, k):
        return 200, self.strip_h(k)

    def tabindex(self, ks):
        for i, k in enumerate(ks):
            if k.key is not None and 'TabIndex' not in k.code:
                self.setres(k, 'TabIndex', 'Int32', str(i))

    def is_bottom_strip(self, k):
        return k.type in ('StatusStrip', 'StatusBarControl') or 'Bottom' in k.code.get('Dock', '')

    def strip_h(self, k):
        return {'MenuStrip': 28, 'StatusStrip': 23, 'StatusBarControl': 23}.get(k.type, 25)

    def is_dialog_button(self, k, c):
        if c is not self.m.root and not re.search(r'button|bottom|ok', c.name, re.I):
            return False
        if 'DialogResult' in k.code:
            return True
        if self.m.root.code.get('AcceptButton', '').endswith(k.name) or \
                self.m.root.code.get('CancelButton', '').endswith(k.name):
            return True
        return stem(k.name).lower() in DIALOG_BUTTONS

    def button_rank(self, k):
        s = stem(k.name).lower()
        order = ['help', 'back', 'previous', 'next', 'ok', 'okay', 'yes', 'accept', 'finish', 'done', 'no',
                 'cancel', 'abort', 'retry', 'ignore', 'close', 'quit', 'exit', 'apply']
        if s in order:
            return (order.index(s), k.order)
        return (-1, k.order)

    def rows(self, kids):
        """Groups controls into rows: a label with the input it names and the button that serves the
        input (a browse button), runs of buttons, and every other control alone; in creation order."""
        ks = sorted(kids, key=lambda k: k.order)
        parent = ks[0].parent if ks else None
        spec = self.ov.get('@rows ' + (parent.name if parent else ''))
        if spec:
            by = {k.name: k for k in ks}
            rows = [[by[n] for n in part.split() if n in by] for part in spec.split('|')]
            listed = {k for r in rows for k in r}
            for r in rows:
                for i, b in enumerate(r):
                    if b.kind == 'button' and i > 0 and r[i - 1].kind in INPUTS:
                        self.serves[b] = r[i - 1]
            return [r for r in rows if r] + [[k] for k in ks if k not in listed]
        st = {k: stem(k.name).lower() for k in ks}
        partner = {}
        labels = [k for k in ks if k.kind == 'label' and len(self.textof(k)) <= 70]
        inputs = [k for k in ks if k.kind in INPUTS]

        def pair(L, i):
            partner[L], partner[i] = i, L
        for L in labels:
            for i in inputs:
                if st[L] and st[i] == st[L] and i not in partner and not is_generic(L.name):
                    pair(L, i)
                    break
        for L in labels:
            if L in partner:
                continue
            idx = ks.index(L)
            for k in ks[idx + 1:]:
                if k.kind == 'label':
                    break
                if k in inputs:
                    if k not in partner and (is_generic(L.name) or is_generic(k.name)):
                        pair(L, k)
                    break
        free_l = [L for L in labels if L not in partner and is_generic(L.name)]
        free_i = [i for i in inputs if i not in partner and not any(st[i] == st[L] for L in labels)]
        for L, i in zip(free_l, free_i):
            pair(L, i)
        # buttons that serve an input: same stem, or the input's stem leads the button's
        serves = {}
        for b in ks:
            if b.kind != 'button' or self.is_dialog_button(b, self.m.root) and b.parent is self.m.root:
                continue
            best = None
            for i in inputs:
                if st[i] and (st[b] == st[i] or st[b].startswith(st[i]) or
                              (len(st[i]) >= 4 and st[b].endswith(st[i])) or
                              len(set(wordset(st[b])) & set(wordset(st[i]))) >= 2):
                    if best is None or len(st[i]) > len(st[best]):
                        best = i
            texts = [i for i in inputs if i.kind == 'text' and i not in serves.values()]
            if best is None and len(texts) == 1 and re.search(r'browse|select\w*(file|path|folder|dir)', b.name, re.I):
                best = texts[0]
            if best is not None:
                serves[b] = best
        self.serves.update(serves)
        rows, done = [], set()
        # a picture beside the message it illustrates comes first, as in a message box
        pics = [k for k in ks if k.kind == 'picture']
        free = [L for L in ks if L.kind == 'label' and L not in partner]
        if len(pics) == 1 and free:
            L = min(free, key=lambda x: abs(ks.index(x) - ks.index(pics[0])))
            rows.append([pics[0], L])
            done.update(rows[0])
        for k in ks:
            if k in done or k in serves:
                continue
            if k in partner or k in serves.values():
                i = k if k.kind in INPUTS else partner[k]
                L = partner.get(i)
                row = ([L] if L else []) + [i]
                row += [b for b in ks if serves.get(b) is i and b not in done]
                for j in ks[ks.index(i) + 1:ks.index(i) + 2]:
                    if j.kind == 'label' and j not in partner and j not in done and len(self.textof(j)) <= 8:
                        row.append(j)
                done.update(row)
                rows.append(row)
                continue
            if k.kind == 'button' and k not in serves:
                row = [k]
                done.add(k)
                for j in ks[ks.index(k) + 1:]:
                    if j.kind != 'button' or j in done or j in serves or len(row) >= 5:
                        break
                    row.append(j)
                    done.add(j)
                rows.append(row)
                continue
            done.add(k)
            rows.append([k])
        return rows


def wordset(s):
    return [w.lower() for w in re.findall(r'[A-Z]?[a-z]+|[A-Z]+(?![a-z])|\d+', s[:1].upper() + s[1:])]


MODELS = {}


def find_model(type_name):
    ms = CLASSES.get(short(type_name), [])
    return ms[0] if len(ms) == 1 else None


SIZES = {}


def sub_size(model):
    if model.logical in SIZES:
        return SIZES[model.logical]
    SIZES[model.logical] = None
    lay = build(model)
    return SIZES[model.logical]


def build(model):
    if getattr(model, 'built', None):
        return model.built
    ov = OVERRIDES.get(model.logical, {})
    root = model.root
    root.kind = root_kind(model)
    root.key = '$this'
    for o in model.objs.values():
        o.res = {}
        o.text = None
    assign_texts(model, ov)
    multiline(model)
    lay = Layout(model, ov)
    W, H = lay.content(root, (12, 12)) if root.kind == 'form' else lay.content(root, (3, 3))
    if root.kind == 'form':
        W, H = max(W, 260), max(H, 80)
        if W > 1000 or H > 700:
            root.res['AutoScroll'] = ('Boolean', 'True')
        W, H = min(W, 1000), min(H, 700)
        if 'ClientSize' not in root.code and '$this.ClientSize' not in ov:
            root.res['ClientSize'] = ('Size', '%d, %d' % (W, H))
    else:
        if W > 1000 or H > 700:
            root.res['AutoScroll'] = ('Boolean', 'True')
            W, H = min(W, 1000), min(H, 700)
        if 'Size' not in root.code:
            root.res['Size'] = ('Size', '%d, %d' % (W, H))
    SIZES[model.logical] = (W, H) if root.kind != 'form' else None
    visibility(model)
    model.built = lay
    return lay


def assign_texts(model, ov):
    objs = model.objs
    names = {o.name for o in objs.values()}
    for o in objs.values():
        if o is model.root:
            if o.kind == 'form' and 'Text' not in o.code:
                n = re.sub(r'(Dialog|Form|Wizard|Dlg|Window)$', '', model.cls) or model.cls
                o.text = words(n)
            continue
        if o.key is None:
            continue
        k = o.kind
        if k not in ('label', 'button', 'check', 'group', 'page', 'item', 'column', 'header'):
            continue
        if o.type in ('StatusPanel', 'ToolStripStatusLabel') and not is_generic(o.name):
            o.text = ''
            continue
        s = stem(o.name)
        if is_generic(o.name) or not s:
            o.text = None
            continue
        t = words(s)
        if k == 'button' and stem(o.name).lower() == 'next':
            t = 'Next >'
        if k == 'button' and stem(o.name).lower() in ('back', 'previous'):
            t = '< Back'
        o.text = t
    # labels: from the input they stand beside
    lay = Layout(model, ov)
    for c in list(objs.values()):
        kids = lay.controls(c)
        if not kids:
            continue
        rows = lay.rows([k for k in kids if k.kind != 'strip'])
        for b, i in lay.serves.items():
            if re.search(r'browse', b.name, re.I):
                b.text = 'Browse...'
            elif not re.match(r'(add|remove|delete|edit|new|clear|test|check|load|save|import|export|create|'
                              r'calculate|update|reset|generate|show|view|connect|copy|run)', stem(b.name), re.I):
                b.text = '...'
        for r in rows:
            if len(r) > 1 and r[0].kind == 'label' and r[0].key:
                L, i = r[0], r[1]
                if L.text is None or stem(L.name).lower() == stem(i.name).lower():
                    base = L.text if L.text else (None if is_generic(i.name) else words(stem(i.name)))
                    if base:
                        L.text = base if base.endswith(':') else base + ':'
    for o in objs.values():
        if o.text is None and o.key and o.kind in ('column', 'header') and 'DataPropertyName' in o.code:
            o.text = words(o.code['DataPropertyName'].strip('"'))
    for o in objs.values():
        if o.text is None and o.key and o is not model.root and \
                o.kind in ('label', 'button', 'check', 'group', 'page', 'item', 'column', 'header'):
            o.text = words(stem(o.name)) or o.name
            prop = 'HeaderText' if o.kind == 'column' else 'Text'
            if o.key + '.' + prop not in ov:
                MISSING.append((model.logical, o.key + '.' + prop))


def multiline(model):
    """A text box that the code fills with several lines is multiline, with a vertical scroll bar."""
    for o in model.objs.values():
        if o.kind != 'text' or o.type != 'TextBox' or not o.key or 'Multiline' in o.code:
            continue
        n = re.escape(o.name)
        if re.search(r'\b' + n + r'\.(Lines\b|AppendText\()', model.other_code) or \
                re.search(r'\b' + n + r'\.Text\s*\+?=[^;]*(NewLine|\\n)', model.other_code):
            o.res['Multiline'] = ('Boolean', 'True')
            if 'ScrollBars' not in o.code:
                o.res['ScrollBars'] = ('ScrollBars', 'Vertical')


def visibility(model):
    code = strip_comments(model.other_code)
    body_free = code
    for o in model.objs.values():
        if o.key is None or o is model.root or 'Visible' in o.code:
            continue
        n = re.escape(o.name)
        on = re.search(r'\b' + n + r'\.Visible\s*=\s*true\b', body_free)
        off = re.search(r'\b' + n + r'\.Visible\s*=\s*(?!true\b)', body_free) or \
            re.search(r'\b' + n + r'\.(Hide|Show)\(', body_free)
        if on and not off:
            o.res['Visible'] = ('Boolean', 'False')

# ---------------------------------------------------------------- writing

TYPES = {
    'Point': 'System.Drawing.Point, System.Drawing', 'Size': 'System.Drawing.Size, System.Drawing',
    'Int32': 'System.Int32, mscorlib', 'Boolean': 'System.Boolean, mscorlib',
    'DockStyle': 'System.Windows.Forms.DockStyle, System.Windows.Forms',
    'AnchorStyles': 'System.Windows.Forms.AnchorStyles, System.Windows.Forms',
    'ErrorIconAlignment': 'System.Windows.Forms.ErrorIconAlignment, System.Windows.Forms',
    'ScrollBars': 'System.Windows.Forms.ScrollBars, System.Windows.Forms',
    'Orientation': 'System.Windows.Forms.Orientation, System.Windows.Forms',
    'FixedPanel': 'System.Windows.Forms.FixedPanel, System.Windows.Forms',
    'Padding': 'System.Windows.Forms.Padding, System.Windows.Forms',
    'FormStartPosition': 'System.Windows.Forms.FormStartPosition, System.Windows.Forms',
    'ContentAlignment': 'System.Drawing.ContentAlignment, System.Drawing',
    'Bitmap': 'System.Drawing.Bitmap, System.Drawing', 'Image': 'System.Drawing.Bitmap, System.Drawing',
    'Icon': 'System.Drawing.Icon, System.Drawing',
}
PROPTYPE = {'Location': 'Point', 'Size': 'Size', 'ClientSize': 'Size', 'MinimumSize': 'Size', 'TabIndex': 'Int32',
            'AutoSize': 'Boolean', 'Multiline': 'Boolean', 'Visible': 'Boolean', 'AutoScroll': 'Boolean',
            'WordWrap': 'Boolean', 'Dock': 'DockStyle', 'Anchor': 'AnchorStyles', 'ScrollBars': 'ScrollBars',
            'SplitterDistance': 'Int32', 'Orientation': 'Orientation', 'Width': 'Int32', 'IconPadding': 'Int32',
            'IconAlignment': 'ErrorIconAlignment', 'Margin': 'Padding', 'StartPosition': 'FormStartPosition',
            'Image': 'Bitmap', 'BackgroundImage': 'Bitmap', 'Icon': 'Icon', 'TextAlign': 'ContentAlignment',
            'Height': 'Int32', 'ItemHeight': 'Int32', 'MaxLength': 'Int32', 'Checked': 'Boolean'}
def blank_png():
    import struct, zlib
    def chunk(t, d):
        return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    raw = b''.join(b'\0' + b'\0' * 64 for _ in range(16))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', 16, 16, 8, 6, 0, 0, 0)) +
            chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b''))


def blank_ico():
    import struct
    bmp = struct.pack('<IiiHHIIiiII', 40, 16, 32, 1, 32, 0, 0, 0, 0, 0, 0) + b'\0' * (16 * 16 * 4) + b'\0' * (16 * 4)
    return struct.pack('<HHH', 0, 1, 1) + struct.pack('<BBBBHHII', 16, 16, 0, 0, 1, 32, len(bmp), 22) + bmp


BLANK_PNG, BLANK_ICO = blank_png(), blank_ico()


def esc(s):
    return s.replace('&', '&amp;').replace('<', '&lt;').replace('>', '&gt;')


def typed_entry(name, typ, value):
    if typ == 'String':
        sp = ' xml:space="preserve"' if value != value.strip() or '\n' in value else ''
        return '  <data name="%s"%s><value>%s</value></data>' % (esc(name), sp, esc(value))
    if typ in ('Bitmap', 'Image', 'Icon'):
        data = BLANK_ICO if typ == 'Icon' else BLANK_PNG
        return ('  <data name="%s" type="%s" mimetype="application/x-microsoft.net.object.bytearray.base64">'
                '<value>%s</value></data>' % (esc(name), TYPES[typ], base64.b64encode(data).decode()))
    if typ == 'Binary':
        return ('  <data name="%s" mimetype="application/x-microsoft.net.object.binary.base64"><value>%s</value></data>'
                % (esc(name), value))
    return '  <data name="%s" type="%s"><value>%s</value></data>' % (esc(name), TYPES[typ], esc(value))


def image_stream(n):
    """A BinaryFormatter record of an ImageListStreamer with n blank 16x16 images (Mono reads it)."""
    import struct

    def lps(t):
        b, k, out = t.encode(), len(t.encode()), bytearray()
        while True:
            c, k = k & 0x7f, k >> 7
            out.append(c | (0x80 if k else 0))
            if not k:
                return bytes(out) + b

    def rle(d):
        out, i = bytearray(), 0
        while i < len(d):
            j = i
            while j < len(d) and j - i < 255 and d[j] == d[i]:
                j += 1
            out += bytes([j - i, d[i]])
            i = j
        return bytes(out)
    cols, rows = 4, max(1, -(-n // 4))
    pix = b'\0' * (cols * 16 * 4 * rows * 16)
    bmp = b'BM' + struct.pack('<IHHI', 54 + len(pix), 0, 0, 54) + \
        struct.pack('<IiiHHIIiiII', 40, cols * 16, rows * 16, 1, 32, 0, 0, 0, 0, 0, 0) + pix
    head = struct.pack('<HHHHHHHIH4h', 0x4C49, 0x101, n, n, cols, 16, 16, 0xFFFFFFFF, 0x21, -1, -1, -1, -1)
    data = b'MSFt' + rle(head + bmp)
    lib = 'System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089'
    out = b'\x00' + struct.pack('<iiii', 1, -1, 1, 0) + b'\x0c' + struct.pack('<i', 2) + lps(lib)
    out += b'\x05' + struct.pack('<i', 1) + lps('System.Windows.Forms.ImageListStreamer') + struct.pack('<i', 1)
    out += lps('Data') + b'\x07\x02' + struct.pack('<i', 2) + b'\x09' + struct.pack('<i', 3)
    out += b'\x0f' + struct.pack('<ii', 3, len(data)) + b'\x02' + data + b'\x0b'
    return base64.b64encode(out).decode()




def entries(model):
    ov = OVERRIDES.get(model.logical, {})
    out = collections.OrderedDict()
    objs = sorted((o for o in model.objs.values() if o.key is not None), key=lambda o: (o is model.root, o.order))
    for o in objs:
        props = collections.OrderedDict()
        if o.text is not None or o.kind in ('label', 'button', 'check', 'group', 'page', 'item', 'column',
                                            'header') or o is model.root:
            t = o.text
            if t is not None:
                prop = 'HeaderText' if o.kind == 'column' else 'Text'
                props[prop] = ('String', t)
            if o.kind == 'header':
                props['Width'] = ('Int32', '120')
            if o.kind == 'page' and o.type == 'WizardPage':
                props['Title'] = ('String', t or '')
        for p, v in o.res.items():
            props[p] = v
        for p, v in props.items():
            out[o.key + '.' + p] = v
    for k, cast in model.extra.items():
        if k in out:
            continue
        prop = k.rsplit('.', 1)[-1]
        name = k.rsplit('.', 1)[0] if '.' in k else ''
        o = next((x for x in model.objs.values() if x.key == name), None)
        if cast == 'String' or prop == 'Error' or prop == 'ToolTip':
            if re.match(r'Items\d*$', prop):
                val = None
            elif prop in ('Error', 'ToolTip'):
                val = ''
            else:
                val = words(prop)
            out[k] = ('String', val if val is not None else '')
            if val is None:
                MISSING.append((model.logical, k))
            continue
        if prop == 'IconAlignment':
            out[k] = ('ErrorIconAlignment', 'MiddleRight')
        elif prop == 'IconPadding':
            out[k] = ('Int32', '0')
        elif prop == 'ImageStream':
            n = 1 + max([int(x) for x in re.findall(re.escape(name) + r'\.Images\.SetKeyName\((\d+)', model.other_code)]
                        or [0])
            out[k] = ('Binary', image_stream(n))
        elif 'List' in cast:
            continue
        elif prop in ('Image', 'BackgroundImage', 'Icon'):
            out[k] = (PROPTYPE[prop], '')
        elif prop in PROPTYPE or cast in TYPES:
            typ = PROPTYPE.get(prop, cast)
            sub = model.objs.get(name)
            val = {'Point': '0, 0', 'Size': '100, 50', 'Int32': '0', 'Boolean': 'False', 'DockStyle': 'None',
                   'AnchorStyles': 'Top, Left', 'Padding': '3, 3, 3, 3'}.get(typ, '0')
            if typ == 'DockStyle':
                val = 'Top' if 'Header' in name else 'Bottom' if 'Trailer' in name else 'Fill' if 'Fill' in name else 'None'
                if name.endswith('HeaderPanel') or name.endswith('TrailerPanel'):
                    val = 'Top' if name.endswith('HeaderPanel') else 'Bottom'
            if typ == 'Size' and (name.endswith('HeaderPanel') or name.endswith('TrailerPanel')):
                val = '500, 60' if name.endswith('HeaderPanel') else '500, 48'
            if sub is not None and prop in sub.res:
                typ, val = sub.res[prop]
            nested = nested_value(model, name, prop)
            if nested:
                typ, val = nested
            out[k] = (typ, val)
        else:
            out[k] = ('String', '')
            MISSING.append((model.logical, k))
    for k, v in ov.items():
        prop = k.rsplit('.', 1)[-1]
        if prop in PROPTYPE and PROPTYPE[prop] not in ('Bitmap', 'Icon'):
            out[k] = (PROPTYPE[prop], v)
        else:
            out[k] = ('String', v.replace('\\n', '\n'))
    for k, (typ, v) in list(out.items()):
        if (model.logical, k) in MISSING and k in ov:
            MISSING.remove((model.logical, k))
    return out


def nested_value(model, name, prop):
    """The value a user control's own .resx gives one of its controls that the host sets again
    (owner.Sub.Location): Sub is found by the Name the host code gives it."""
    if '.' not in name:
        return None
    owner, sub = name.split('.', 1)
    o = model.objs.get(owner)
    m = re.search(re.escape(name) + r'\.Name = "(\w+)"', model.other_code)
    sm = find_model(o.type) if o is not None else None
    if not m or sm is None or sm is model:
        return None
    build(sm)
    so = sm.objs.get(m.group(1))
    return so.res.get(prop) if so is not None else None


HEADER = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms</value></resheader>
  <assembly alias="System.Drawing" name="System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" />
  <assembly alias="System.Windows.Forms" name="System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />
'''


def write_resx(path, ents):
    lines = [typed_entry(k, t, v) for k, (t, v) in ents.items()]
    text = HEADER + '\n'.join(lines) + '\n</root>\n'
    old = open(path, encoding='utf-8').read() if os.path.exists(path) else None
    if old != text:
        with open(path, 'w', encoding='utf-8', newline='\n') as f:
            f.write(text)


def read_overrides():
    ov, cur = {}, None
    if not os.path.exists(TEXTS):
        return ov
    for line in open(TEXTS, encoding='utf-8'):
        line = line.rstrip('\n')
        if not line.strip() or line.lstrip().startswith('#'):
            continue
        if line.startswith('['):
            cur = ov.setdefault(line.strip()[1:-1], collections.OrderedDict())
            continue
        k, _, v = line.partition(' = ')
        cur[k.strip()] = v
    return ov


OVERRIDES = {}
MISSING = []


def main():
    global OVERRIDES
    os.chdir(ROOT)
    scan_bases()
    OVERRIDES = read_overrides()
    files = subprocess.run(['grep', '-rlE', 'ComponentResourceManager', '--include=*.cs'] +
                           sorted(d for d in os.listdir('.') if os.path.isdir(os.path.join(d, 'src'))), capture_output=True, text=True).stdout.split()
    groups = collections.OrderedDict()
    for f in sorted(files):
        for logical, var, body, src in parse_file(f):
            if re.search(r'\bclass\s+\w*ComponentResourceManager\b', src) and 'CustomComponentResourceManager' not in src:
                continue
            groups.setdefault(logical, []).append((f, var, body, src))
    for logical, parts in groups.items():
        m = Model(logical, sorted({p[0] for p in parts}))
        for f, var, body, src in parts:
            read_model(m, var, body, src)
        MODELS[logical] = m
        CLASSES.setdefault(logical.split('.')[-1], []).append(m)
    props = []
    for logical, m in MODELS.items():
        build(m)
        ents = entries(m)
        main_file = sorted(m.files, key=lambda f: (('.2.' in f or '.2.Designer' in f), 'esigner.' in f, len(f)))[0]
        stem_ = re.sub(r'(\.[Dd]esigner)?\.cs$', '', os.path.basename(main_file))
        path = os.path.join(os.path.dirname(main_file), stem_ + '.resx')
        write_resx(path, ents)
        props.append((path, logical))
    with open('build/FormResources.props', 'w', newline='\n') as f:
        f.write('<Project>\n  <!-- The .resx of each form and user control, embedded under the name its class opens; '
                'written by build/tools/formresx.py. -->\n  <ItemGroup>\n')
        for path, logical in sorted(props):
            f.write('    <EmbeddedResource Include="$(MSBuildThisFileDirectory)../%s" LogicalName="%s.resources" />\n'
                    % (path, logical))
        f.write('  </ItemGroup>\n</Project>\n')
    for lg, ov in OVERRIDES.items():
        m = MODELS.get(lg)
        if m is None:
            print('formtexts.txt: no class', lg)
            continue
        keys = {o.key for o in m.objs.values() if o.key} | {k.rsplit('.', 1)[0] for k in m.extra}
        names = {o.name for o in m.objs.values()}
        for k in ov:
            if k.startswith('@rows '):
                bad = [n for n in [k[6:]] + ov[k].replace('|', ' ').split() if n not in names]
            else:
                bad = [] if k.rsplit('.', 1)[0] in keys else [k]
            if bad:
                print('formtexts.txt: %s: unknown %s' % (lg, ', '.join(bad)))
    print('%d classes, %d resx' % (len(MODELS), len(props)))
    if MISSING:
        print('%d values guessed from names (add them to formtexts.txt):' % len(MISSING))
        for lg, k in MISSING:
            print('  %s  %s' % (lg, k))


if __name__ == '__main__':
    main()
