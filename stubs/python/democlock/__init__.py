"""Stand-in product driver for RICBox: DemoClock, a small clock generator built on the ixtenor stand-in."""

__version__ = "1.1.0"
