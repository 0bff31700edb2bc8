#!/bin/sh
# test replacement for preinstall1.sh
