# Reads and writes HKLM values in Mono's registry store (MONO_REGISTRY_PATH), the stand-in for the
# Windows registry, for the stand-ins cmd.exe and Tools/bcd.exe.
import os
import xml.etree.ElementTree as ET


def key_dir(key):
    return os.path.join(os.environ['MONO_REGISTRY_PATH'], 'LocalMachine', *key.lower().split('\\'))


def get(key, name):
    try:
        value = ET.parse(os.path.join(key_dir(key), 'values.xml')).find("value[@name='%s']" % name)
    except (OSError, ET.ParseError):
        return ''
    return '' if value is None else value.text or ''


def set_int(key, name, number):
    path = os.path.join(key_dir(key), 'values.xml')
    tree = ET.parse(path) if os.path.exists(path) else ET.ElementTree(ET.Element('values'))
    value = tree.find("value[@name='%s']" % name)
    if value is None:
        value = ET.SubElement(tree.getroot(), 'value', name=name)
    value.set('type', 'int')
    value.text = str(number)
    tree.write(path)
