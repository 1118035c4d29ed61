"""Stand-in for ixtenor's configuration views: how a product's fields are grouped on screen."""


class SubGroup:
    def __init__(self, name, fields):
        self.name = name
        self.fields = list(fields)


class Group:
    def __init__(self, name, fields, subgroups=(), indexed_field_groups=()):
        self.name = name
        self.fields = list(fields)
        self.subgroups = list(subgroups)
        self.indexed_field_groups = list(indexed_field_groups)


class ConfigurationView:
    def __init__(self, name, groups):
        self.name = name
        self.groups = list(groups)
