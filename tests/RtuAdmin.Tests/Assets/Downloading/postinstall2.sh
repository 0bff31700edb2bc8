#!/bin/sh
# test replacement for postinstall2.sh
