#!/bin/sh
# test replacement for preinstall2.sh
